/*
 * Copies a theme's custom CSS from a setting into a per-store file in the working theme's css
 * folder.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Web.Framework.Themes;

namespace ObneRia.Nop.Framework.Helpers
{
    public class CustomCssHelper : ICustomCssHelper
    {
        private readonly ISettingService _settingService;
        private readonly IThemeContext _themeContext;
        private readonly INopFileProvider _fileProvider;

        public CustomCssHelper(ISettingService settingService, IThemeContext themeContext, INopFileProvider fileProvider)
        {
            _settingService = settingService;
            _themeContext = themeContext;
            _fileProvider = fileProvider;
        }

        /// <summary>
        /// The styles are the setting "{theme}themesettings.customcss" of the store, or the shared
        /// one; the theme is the last part of the plugin system name.
        /// </summary>
        public async Task WriteCustomThemeStylesToFilesAsync(string pluginSystemName, int storeId)
        {
            // The theme is the text after the last dot: "A.B.C" gives "C" and the key
            // "Cthemesettings.customcss"; a name without dots is used whole.
            var themeName = pluginSystemName.Split('.').Last();
            var customCss = await _settingService.GetSettingByKeyAsync(
                $"{themeName}themesettings.customcss",
                string.Empty,
                storeId,
                loadSharedValueIfNotFound: true);

            // The folder belongs to the working theme, which can differ from the theme named by
            // the plugin; creating it first lets the write succeed on a fresh install.
            var directory = _fileProvider.MapPath($"~/Themes/{await _themeContext.GetWorkingThemeNameAsync()}/Content/css/");
            _fileProvider.CreateDirectory(directory);
            // The file is overwritten each time, one per store, such as theme.custom-2.css; a
            // missing setting gives an empty file.
            _fileProvider.WriteAllText(_fileProvider.Combine(directory, $"theme.custom-{storeId}.css"), customCss ?? string.Empty, Encoding.UTF8);
        }
    }
}
