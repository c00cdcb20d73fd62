/*
 * Decides whether the image rollover effect is switched on for the working theme and current
 * store. For a product box, it supplies the URL of the product's second picture. The flag is a
 * theme-prefixed boolean setting, read per store with fallback to the shared value.
 * PrepareProductPicturesAsync sets the "SecondImageUrlForRollover" custom property once per model.
 * It only does so when a second picture exists.
 */
using System.Threading.Tasks;

using Nop.Core;
using Nop.Core.Domain.Media;
using Nop.Services.Configuration;
using Nop.Services.Media;
using Nop.Web.Framework.Themes;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Framework.RollOver
{
	public class RollOverService : IRollOverService
	{
		private IThemeContext _themeContext;
		private IStoreContext _storeContext;
		private ISettingService _settingService;
		private IPictureService _pictureService;
		private MediaSettings _mediaSettings;

		public RollOverService(IThemeContext themeContext,
			IStoreContext storeContext,
			ISettingService settingService,
			IPictureService pictureService,
			MediaSettings mediaSettings)
		{
			this._themeContext = themeContext;
			this._storeContext = storeContext;
			this._settingService = settingService;
			this._pictureService = pictureService;
			this._mediaSettings = mediaSettings;
		}

		public async Task<bool> IsRollOverEnabledAsync()
		{
			var themeName = await this._themeContext.GetWorkingThemeNameAsync();
			int storeId = (await this._storeContext.GetCurrentStoreAsync()).Id;

			// No separator between theme name and suffix, e.g. "MyTheme" gives
			// "MyThemethemesettings.rolloverenabled".
			var settingKey = $"{themeName}themesettings.rolloverenabled";
			return await _settingService.GetSettingByKeyAsync<bool>(
				settingKey,
				storeId: storeId,
				loadSharedValueIfNotFound: true);
		}

		public async Task PrepareProductPicturesAsync(ProductOverviewModel model)
		{
			if (!model.CustomProperties.ContainsKey("SecondImageUrlForRollover"))
			{
				// Requests at most two pictures, which is all that is needed to reach the second
				// one.
				var currentProductPictures = await this._pictureService.GetPicturesByProductIdAsync(
					model.Id,
					2);

				// With fewer than two pictures nothing is added, so the property is absent rather
				// than empty.
				if (currentProductPictures.Count > 1)
				{
					// Index 1 is the second picture in the returned order.
					var secondPicture = currentProductPictures[1];

					var secondImageUrl = await this._pictureService.GetPictureUrlAsync(
						secondPicture.Id,
						_mediaSettings.ProductThumbPictureSize);

					model.CustomProperties.Add(
						"SecondImageUrlForRollover",
						secondImageUrl);
				}
			}
		}
	}
}
