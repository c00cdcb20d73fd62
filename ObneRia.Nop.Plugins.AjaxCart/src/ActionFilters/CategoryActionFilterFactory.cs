/*
 * Names the controller and action that CategoryActionFilterAttribute belongs to, Catalog and
 * Category, and hands out a new filter on each GetActionFilterAttribute call.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.MVC;
using Nop.Web.Controllers;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class CategoryActionFilterFactory : IControllerActionFilterFactory
    {
        public CategoryActionFilterFactory()
        {
        }

        public string ControllerName
        {
            get
            {
                // "CatalogController" with "Controller" removed gives "Catalog".
                return typeof (CatalogController).Name.Replace("Controller", string.Empty);
            }
        }
        public string ActionName
        {
            get
            {
                // Looked up by reflection, so a missing method makes reading Name throw, and
                // overloads make GetMethod throw AmbiguousMatchException.
                return typeof(CatalogController).GetMethod("Category", BindingFlags.Public | BindingFlags.Instance).Name;
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new CategoryActionFilterAttribute();
        }
    }
}
