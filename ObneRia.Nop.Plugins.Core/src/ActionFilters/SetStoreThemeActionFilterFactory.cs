/*
 * Hands out a new SetStoreThemeActionFilterAttribute each time it is asked, and returns empty
 * strings for both the controller name and the action name.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using ObneRia.Nop.Framework.ActionFilters;

namespace ObneRia.Nop.Plugins.Core.ActionFilters
{
    /// <summary>
    /// Attaches the store-theme filter to every action.
    /// </summary>
    public class SetStoreThemeActionFilterFactory : IControllerActionFilterFactory
    {
        public string ControllerName => string.Empty;

        public string ActionName => string.Empty;

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new SetStoreThemeActionFilterAttribute();
        }
    }
}
