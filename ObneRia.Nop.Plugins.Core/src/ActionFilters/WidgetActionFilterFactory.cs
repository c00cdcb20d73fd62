/*
 * Tells a filter provider to attach a new WidgetActionFilterAttribute to the "WidgetsByZone"
 * action of the "Widget" controller.
 */
using System.Web.Mvc;
using ObneRia.Nop.Framework.ActionFilters;

namespace ObneRia.Nop.Plugins.Core.ActionFilters
{
    public class WidgetActionFilterFactory : IControllerActionFilterFactory
    {
        public WidgetActionFilterFactory()
        {

        }

        public string ControllerName
        {
            get
            {
                return "Widget";
            }
        }

        public string ActionName
        {
            get 
            {
                return "WidgetsByZone";
            }
        }

        /// <summary>
        /// Each call creates a new attribute instance.
        /// </summary>
        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new WidgetActionFilterAttribute();
        }
    }
}
