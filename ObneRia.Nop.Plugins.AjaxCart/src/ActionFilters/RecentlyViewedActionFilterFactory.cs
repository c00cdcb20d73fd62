/*
 * Attaches RecentlyViewedActionFilterAttribute to the Catalog controller's RecentlyViewedProducts
 * action, creating a new filter for each GetActionFilterAttribute call.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.MVC;
using Nop.Web.Controllers;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class RecentlyViewedActionFilterFactory : IControllerActionFilterFactory
    {
        public RecentlyViewedActionFilterFactory()
        {
        }

        public string ControllerName
        {
            get
            {
                // "CatalogController" without "Controller" gives "Catalog".
                return typeof(CatalogController).Name.Replace("Controller", string.Empty);
            }
        }

        public string ActionName
        {
            get
            {
                // If the method is absent, reading Name throws a NullReferenceException; if it is
                // overloaded, GetMethod throws AmbiguousMatchException.
                return typeof(CatalogController).GetMethod("RecentlyViewedProducts", BindingFlags.Public | BindingFlags.Instance).Name;
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new RecentlyViewedActionFilterAttribute();
        }
    }
}
