/*
 * Pairs a factory naming a controller action with the filter it creates, which sends that action's
 * request to the RealOnePageCheckout route before the action runs, but only while the plugin's
 * checkout is on.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters
{
    public class RedirectIfShoppingCartIsDisabledActionFilterFactory : ActionFilterFactory<RedirectIfShoppingCartIsDisabledActionFilterAttribute>
    {
        public RedirectIfShoppingCartIsDisabledActionFilterFactory(string controllerName, string actionName)
            : base(controllerName, actionName)
        {
        }
    }

    /// <summary>
    /// Sends the cart page to the checkout page when the plugin disables the cart.
    /// </summary>
    public class RedirectIfShoppingCartIsDisabledActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var settings = filterContext.HttpContext.RequestServices.GetRequiredService<RealOnePageCheckoutSettings>();
            // Both flags must be true; with the checkout off, a disabled cart is ignored and the
            // action runs as usual.
            if (settings.EnableRealOnePageCheckout && settings.DisableShoppingCart)
                filterContext.Result = new RedirectToRouteResult("RealOnePageCheckout", null);
        }
    }
}
