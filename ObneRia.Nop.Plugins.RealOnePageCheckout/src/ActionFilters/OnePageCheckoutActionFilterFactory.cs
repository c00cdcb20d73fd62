/*
 * Pairs a factory naming a controller action with the filter it creates, which, before that action
 * runs, sends the request to the RealOnePageCheckout route when the plugin's checkout is enabled
 * in the request's settings.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters
{
    public class OnePageCheckoutActionFilterFactory : ActionFilterFactory<OnePageCheckoutActionFilterAttribute>
    {
        public OnePageCheckoutActionFilterFactory(string controllerName, string actionName)
            : base(controllerName, actionName)
        {
        }
    }

    /// <summary>
    /// Sends the host's checkout pages to this plugin's checkout page while the plugin's checkout is on.
    /// </summary>
    public class OnePageCheckoutActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var settings = filterContext.HttpContext.RequestServices.GetRequiredService<RealOnePageCheckoutSettings>();
            // Setting Result short-circuits the action, so the host's page never runs; when
            // disabled, the request passes untouched.
            if (settings.EnableRealOnePageCheckout)
                filterContext.Result = new RedirectToRouteResult("RealOnePageCheckout", null);
        }
    }
}
