/*
 * Ties the category filter attribute to the Catalog controller's Category action; each
 * GetActionFilterAttribute call returns a new attribute, which resolves its own settings.
 */
using ObneRia.Nop.Framework.ActionFilters;

namespace ObneRia.Nop.AjaxFilters.ActionFilters
{
    public class CategoryActionFilterFactory : IControllerActionFilterFactory
    {
        public string ControllerName
        {
            get { return "Catalog"; }
        }

        public string ActionName
        {
            get { return "Category"; }
        }

        public System.Web.Mvc.ActionFilterAttribute GetActionFilterAttribute()
        {
            return new CategoryActionFilterAttribute();
        }
    }
}
