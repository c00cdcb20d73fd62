using System;
using System.Web.Mvc;

namespace ObneRia.Nop.Framework.ActionAttributes
{
    /// <summary>
    /// Sets the action's "returnPartialView" parameter: true when the action runs as a child action
    /// of the admin widget pages (controller "Widget"), false when it is requested itself.
    /// </summary>
    public class SetReturnPartialViewParameterIfCalledFromWidgetsPageAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.ActionParameters.ContainsKey("returnPartialView"))
            {
                filterContext.ActionParameters["returnPartialView"] = filterContext.IsChildAction &&
                    string.Equals(filterContext.ParentActionViewContext.RouteData.GetRequiredString("controller"), "Widget", StringComparison.OrdinalIgnoreCase);
            }

            base.OnActionExecuting(filterContext);
        }
    }
}
