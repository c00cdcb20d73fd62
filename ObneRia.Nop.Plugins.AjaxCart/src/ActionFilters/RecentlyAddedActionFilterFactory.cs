/*
 * Attaches RecentlyAddedActionFilterAttribute to the Catalog controller's RecentlyAddedProducts
 * action and returns a new filter from each GetActionFilterAttribute call.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.MVC;
using Nop.Web.Controllers;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class RecentlyAddedActionFilterFactory : IControllerActionFilterFactory
    {
        public RecentlyAddedActionFilterFactory()
        {
        }

        public string ControllerName
        {
            get
            {
                // "CatalogController" with "Controller" stripped gives "Catalog".
                return typeof(CatalogController).Name.Replace("Controller", string.Empty);
            }
        }

        public string ActionName
        {
            get
            {
                // A missing method makes reading Name throw a NullReferenceException, and an
                // overloaded one makes GetMethod throw AmbiguousMatchException.
                return typeof(CatalogController).GetMethod("RecentlyAddedProducts", BindingFlags.Public | BindingFlags.Instance).Name;
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new RecentlyAddedActionFilterAttribute();
        }
    }
}
