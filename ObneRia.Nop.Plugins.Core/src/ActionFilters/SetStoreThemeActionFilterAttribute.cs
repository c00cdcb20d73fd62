using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Nop.Web.Framework.Themes;
using ObneRia.Nop.Framework.ViewLocations;

namespace ObneRia.Nop.Plugins.Core.ActionFilters
{
    /// <summary>
    /// Keeps the store's working theme in the request, where the plugin view locations read it.
    /// </summary>
    public class SetStoreThemeActionFilterAttribute : ActionFilterAttribute
    {
        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var themeContext = context.HttpContext.RequestServices.GetRequiredService<IThemeContext>();
            context.HttpContext.Items[ThemeablePluginViewLocationExpander.ThemeItemKey] = await themeContext.GetWorkingThemeNameAsync();

            await next();
        }
    }
}
