/*
 * Binds ManufacturerActionFilterAttribute to the Catalog controller's Manufacturer action,
 * returning a fresh filter from each GetActionFilterAttribute call.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.MVC;
using Nop.Web.Controllers;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class ManufacturerActionFilterFactory : IControllerActionFilterFactory
    {
        public ManufacturerActionFilterFactory()
        {
        }

        public string ControllerName
        {
            get
            {
                // "CatalogController" minus "Controller" is "Catalog".
                return typeof (CatalogController).Name.Replace("Controller", string.Empty);
            }
        }

        public string ActionName {
            get
            {
                // Reflection ties the name to a public instance method: if it is absent, reading
                // Name throws, and overloads make GetMethod throw AmbiguousMatchException.
                return typeof(CatalogController).GetMethod("Manufacturer", BindingFlags.Public | BindingFlags.Instance).Name;
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new ManufacturerActionFilterAttribute();
        }
    }
}
