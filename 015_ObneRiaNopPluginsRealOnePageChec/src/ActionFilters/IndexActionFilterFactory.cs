using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters
{
    public class IndexActionFilterFactory : IControllerActionFilterFactory
    {
        public IndexActionFilterFactory(string controllerName, string actionName)
        {
            ControllerName = controllerName;
            ActionName = actionName;
        }

        public string ControllerName { get; }

        public string ActionName { get; }

        public ActionFilterAttribute GetActionFilterAttribute() => new IndexActionFilterAttribute();
    }

    /// <summary>
    /// Sends the host's checkout page to this plugin's checkout page while the plugin's checkout is on.
    /// </summary>
    public class IndexActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var settings = filterContext.HttpContext.RequestServices.GetRequiredService<RealOnePageCheckoutSettings>();
            if (settings.EnableRealOnePageCheckout)
                filterContext.Result = new RedirectToRouteResult("RealOnePageCheckout", null);
        }
    }
}
