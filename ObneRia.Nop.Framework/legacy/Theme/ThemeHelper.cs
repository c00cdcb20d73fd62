using System.IO;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Themes;

namespace ObneRia.Nop.Framework.Theme
{
    public static class ThemeHelper
    {
        /// <summary>
        /// The store's theme when the plugin has a folder for it (~/Plugins/{plugin}/Themes/{theme}),
        /// else "DefaultClean".
        /// </summary>
        public static string GetPluginTheme(string pluginSystemName)
        {
            var theme = EngineContext.Current.Resolve<IThemeContext>().WorkingDesktopTheme;
            var themeFolder = CommonHelper.MapPath("~/Plugins/" + pluginSystemName + "/Themes/" + theme);

            return Directory.Exists(themeFolder) ? theme : "DefaultClean";
        }
    }
}
