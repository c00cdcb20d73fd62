/*
 * Declares a single asynchronous yes-or-no check that takes a theme name and a settings key.
 */
using System.Threading.Tasks;

namespace ObneRia.Nop.Framework.Theme
{
	public interface IThemeService
	{
		Task<bool> CheckActiveThemeAsync(string themeName, string themeVariantsSettingsKey);
	}
}
