/*
 * Decides whether the product-box image carousel is switched on for the working theme and current
 * store. It also attaches the URLs of a product's pictures to that product's overview model. The
 * on/off flag is a boolean setting whose key starts with the theme name. It is read for the
 * current store and falls back to the shared value when no store-specific one exists.
 * PrepareProductPicturesAsync fills the "ProductCarouselImages" custom property at most once per
 * model, and only for products with several pictures.
 */
using System.Linq;
using System.Threading.Tasks;

using Nop.Core;
using Nop.Core.Domain.Media;
using Nop.Services.Configuration;
using Nop.Services.Media;
using Nop.Web.Framework.Themes;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Framework.RollOver
{
	public class ProductBoxImagesCarouselService : IProductBoxImagesCarouselService
	{
		private readonly IThemeContext _themeContext;
		private readonly IStoreContext _storeContext;
		private readonly ISettingService _settingService;
		private readonly IPictureService _pictureService;
		private readonly MediaSettings _mediaSettings;

		public ProductBoxImagesCarouselService(IThemeContext themeContext,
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

		public async Task<bool> IsCarouselEnabled()
		{
			var themeName = await this._themeContext.GetWorkingThemeNameAsync();
			int storeId = (await this._storeContext.GetCurrentStoreAsync()).Id;

			// The theme name is joined to the suffix with no separator, so a theme named "MyTheme"
			// reads "MyThemethemesettings.productboxesimagescarouselenabled".
			var settingKey = $"{themeName}themesettings.productboxesimagescarouselenabled";
			return await _settingService.GetSettingByKeyAsync<bool>(
				settingKey,
				storeId: storeId,
				loadSharedValueIfNotFound: true);
		}

		public async Task PrepareProductPicturesAsync(ProductOverviewModel model)
		{
			// Skips a model that already carries the entry, so repeated preparation neither
			// reloads pictures nor adds the key twice.
			if (!model.CustomProperties.ContainsKey("ProductCarouselImages"))
			{
				var currentProductPictures = await this._pictureService.GetPicturesByProductIdAsync(
					model.Id);

				// A product with zero or one picture gets no entry at all, so consumers must treat
				// a missing key as "no carousel".
				if (currentProductPictures.Count > 1)
				{
					// Stores a list of URL strings in the order the pictures were returned, each
					// resolved one at a time at the product thumbnail size.
					model.CustomProperties.Add("ProductCarouselImages", await currentProductPictures
						.SelectAwait(async x => await this._pictureService.GetPictureUrlAsync(
							x.Id,
							_mediaSettings.ProductThumbPictureSize))
						.ToListAsync());
				}
			}
		}
	}
}
