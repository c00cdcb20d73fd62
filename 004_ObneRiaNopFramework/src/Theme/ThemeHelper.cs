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
	}
}
