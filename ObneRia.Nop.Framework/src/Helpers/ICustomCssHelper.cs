using System.Threading.Tasks;

namespace ObneRia.Nop.Framework.Helpers
{
    public interface ICustomCssHelper
    {
        /// <summary>
        /// Writes the theme's custom styles of the store to
        /// ~/Themes/{working theme}/Content/css/theme.custom-{storeId}.css.
        /// </summary>
        Task WriteCustomThemeStylesToFilesAsync(string pluginSystemName, int storeId);
    }
}
