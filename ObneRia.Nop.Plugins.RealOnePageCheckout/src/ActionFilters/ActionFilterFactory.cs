using Microsoft.AspNetCore.Mvc.Filters;
using ObneRia.Nop.Framework.ActionFilters;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters
{
    /// <summary>
    /// Attaches a new filter of the type to the named controller and action.
    /// </summary>
    public abstract class ActionFilterFactory<TAttribute> : IControllerActionFilterFactory
        where TAttribute : ActionFilterAttribute, new()
    {
        protected ActionFilterFactory(string controllerName, string actionName)
        {
            ControllerName = controllerName;
            ActionName = actionName;
        }

        public string ControllerName { get; }

        public string ActionName { get; }

        public ActionFilterAttribute GetActionFilterAttribute() => new TAttribute();
    }
}
