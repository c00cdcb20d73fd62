/*
 * Holds a controller name and an action name, which can only be set in the constructor.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Framework.ActionFilters.ThemesActionFilters
{
    public class ModelWithProductsActionFilterFactory : IControllerActionFilterFactory
    {
        public string ControllerName { get; private set; }

        public string ActionName { get; private set; }

        public ModelWithProductsActionFilterFactory(string controllerName, string actionName)
        {
            this.ControllerName = controllerName;
            this.ActionName = actionName;
        }

        /// <summary>
        /// Each call creates a new attribute, so each one resolves and caches its own roll-over
        /// service.
        /// </summary>
        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new ModelWithProductsActionFilterAttribute();
        }
    }
}
