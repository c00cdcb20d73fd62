using System;
using System.Globalization;
using System.Threading.Tasks;

using Nop.Services.Configuration;

namespace ObneRia.Nop.Framework.Theme
{
	/// <summary>
	/// Decides whether something tied to a theme applies, by matching the current desktop theme. It
	/// checks an explicit theme name and a semicolon-separated list of variant names read from a
	/// setting. Both comparisons are case-insensitive under the invariant culture.
	/// </summary>
	public class ThemeService : IThemeService
	{
		private ISettingService _settingService;

		public ThemeService(ISettingService settingService)
		{
			this._settingService = settingService;
		}

		public async Task<bool> CheckActiveThemeAsync(string themeName, string themeVariantsSettingsKey)
		{
			// With neither a theme name nor a variants key given there is no restriction, so the
			// result is true.
			if (string.IsNullOrEmpty(themeVariantsSettingsKey) && string.IsNullOrEmpty(themeName))
			{
				return true;
			}

			var currentDesktopTheme = await ThemeHelper.GetCurrentDesktopThemeAsync();

			if (!string.IsNullOrEmpty(themeName)
				&& string.Compare(themeName,
								  currentDesktopTheme,
								  true, CultureInfo.InvariantCulture) == 0)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(themeVariantsSettingsKey))
			{
				var availableThemeVariants = await this._settingService
					.GetSettingByKeyAsync<string>(themeVariantsSettingsKey);

				if (!string.IsNullOrEmpty(availableThemeVariants))
				{
					// Empty entries are dropped, so "ThemeA;;ThemeB" yields two names, but spaces
					// are not trimmed, so " ThemeB" never matches "ThemeB".
					var availableThemeVariantsArray = availableThemeVariants.Split(
						';',
						StringSplitOptions.RemoveEmptyEntries);

					foreach (var themeVariantName in availableThemeVariantsArray)
					{
						if (string.Compare(themeVariantName,
										   currentDesktopTheme,
										   true, CultureInfo.InvariantCulture) == 0)
						{
							return true;
						}
					}
				}
			}

			// Reached when the name did not match and the variants setting was missing, empty or
			// contained no match.
			return false;
		}
	}
}
