/*
 * Binds the Catalog controller's Category action to CategoryActionFilterAttribute. Each
 * GetActionFilterAttribute call returns a new instance, so the services and template that instance
 * caches are not shared between calls.
 */
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    public class CategoryActionFilterFactory : ObneRia.Nop.Framework.ActionFilters.IControllerActionFilterFactory
    {
        public string ControllerName
        {
            get
            {
                return "Catalog";
            }
        }

        public string ActionName
        {
            get
            {
                return "Category";
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new CategoryActionFilterAttribute();
        }
    }
}
