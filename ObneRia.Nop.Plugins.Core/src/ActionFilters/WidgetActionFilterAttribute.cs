/*
 * Appends the page builder's stylesheet and script markup to the output of the "WidgetsByZone"
 * action. After that action runs, the filter takes the page builder for the current request from
 * the engine context. It joins the CSS and script output with a newline. The action's original
 * result and the new content are then wrapped together in one aggregate result.
 */
using System;
using Autofac;
using System.Web.Mvc;
using System.Web;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.ActionResults;
using ObneRia.Nop.Services.Helpers;
using Environment = System.Environment;

namespace ObneRia.Nop.Plugins.Core.ActionFilters
{
    public class WidgetActionFilterAttribute : ActionFilterAttribute
    {

        public WidgetActionFilterAttribute()
        {
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // The route must carry an "action" value, and the test below is a case-sensitive
            // match.
            string action = filterContext.RouteData.Values["action"].ToString();

            if (action == "WidgetsByZone")
            {
                IPageBuildernorveRia pageBuilder = EngineContext.Current.Resolve<IPageBuildernorveRia>();
               
                string cssFiles = pageBuilder.GenerateCssFiles();

                string scripts = pageBuilder.GenerateScripts();

                string content = cssFiles + Environment.NewLine + scripts;

                HttpResponseBase response = filterContext.HttpContext.Response;

                // The new content reuses the response's current content type and encoding, so it
                // matches the widget output it sits beside.
                var contentResult = new ContentResult()
                                        {
                                            Content = content,
                                            ContentType = response.ContentType,
                                            ContentEncoding = response.ContentEncoding
                                        };

                var actionResult = new AggregateActionResultnorveRia(filterContext.Result, contentResult);

                filterContext.Result = actionResult;
            }

            base.OnActionExecuted(filterContext);
        }

    }
}
