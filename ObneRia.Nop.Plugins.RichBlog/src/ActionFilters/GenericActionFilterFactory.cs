/*
 * Ties a controller name and an action name to a filter type, and creates a new filter of that
 * type through its parameterless constructor.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace ObneRia.Nop.Plugins.RichBlog.ActionFilters
{
    public class GenericActionFilterFactory<TAttribute> : Framework.ActionFilters.IControllerActionFilterFactory
    where TAttribute : ActionFilterAttribute, new()
    {
        public string ControllerName { get; private set; }

        public string ActionName { get; private set; }

        public GenericActionFilterFactory(string controllerName, string actionName)
        {
            this.ControllerName = controllerName;
            this.ActionName = actionName;
        }


        /// <summary>
        /// Each call returns a new TAttribute, so any state a filter caches is kept per instance.
        /// </summary>
        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new TAttribute();
        }
    }
}
