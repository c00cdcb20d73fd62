using System.IO;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Themes;

namespace ObneRia.Nop.Framework.Theme
{
	public static class ThemeHelper
	{
		/// <summary>
		/// The theme the store shows now.
		/// </summary>
		public static async Task<string> GetCurrentDesktopThemeAsync()
		{
			return await EngineContext.Current.Resolve<IThemeContext>().GetWorkingThemeNameAsync();
		}

		/// <summary>
		/// The working theme when the plugin has views for it, else "DefaultClean".
		/// </summary>
		public static async Task<string> GetPluginThemeAsync(string pluginSystemName)
		{
			var theme = await GetCurrentDesktopThemeAsync();
			var themeFolder = EngineContext.Current.Resolve<INopFileProvider>().MapPath($"~/Plugins/{pluginSystemName}/Themes/{theme}");

			return Directory.Exists(themeFolder) ? theme : "DefaultClean";
		}
	}
}
