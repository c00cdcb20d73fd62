using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionAttributes
{
    /// <summary>
    /// Tells browsers and proxies not to keep the page.
    /// </summary>
    public class NoCacheAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            var headers = filterContext.HttpContext.Response.Headers;
            headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
            headers["Pragma"] = "no-cache";
            headers["Expires"] = "0";
            base.OnResultExecuting(filterContext);
        }
    }
}
