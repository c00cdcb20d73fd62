/*
 * After an admin blog action runs, checks whether the current user may manage plugins and, if the
 * action returned a view, swaps it for the plugin's admin view named after the action. ViewData
 * and TempData are carried over, and the model goes with them because a ViewResult reads its model
 * from ViewData.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Security;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.ActionFilters
{
    public class BlogPostAdminActionFilterAttribute : ActionFilterAttribute
    {
        public override async Task OnActionExecutionAsync(ActionExecutingContext filterContext, ActionExecutionDelegate next)
        {
            var executedContext = await next();

            // Whether the current user may manage plugins
            bool loggedIn = await EngineContext.Current.Resolve<IPermissionService>().AuthorizeAsync(StandardPermissionProvider.ManagePlugins);
            if (loggedIn)
            {
                // An action named Edit maps to the view path .../BlogAdmin/Edit.cshtml.
                string actionName = (filterContext.ActionDescriptor as ControllerActionDescriptor)?.ActionName;

                var viewResult = executedContext.Result as ViewResult;

                if (viewResult != null)
                {
                    // Only the view name, ViewData and TempData are set on the new result; other
                    // properties of the original ViewResult are not carried over.
                    executedContext.Result = new ViewResult()
                    {
                        ViewName = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/BlogAdmin/" + actionName + ".cshtml",
                        ViewData = viewResult.ViewData,
                        TempData = viewResult.TempData,
                    };
                }
            }
        }
    }
}
