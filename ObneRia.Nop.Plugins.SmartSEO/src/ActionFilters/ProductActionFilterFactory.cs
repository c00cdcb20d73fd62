using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    /// <summary>
    /// Ties the product filter to the Catalog controller, using the action name returned below.
    /// </summary>
    internal sealed class ProductActionFilterFactory : ObneRia.Nop.Framework.ActionFilters.IControllerActionFilterFactory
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
                // The filter is attached only to an action whose name matches this string: the
                // product page.
                return "Product";
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            // Each call creates a new filter, so no cached state is carried over.
            return new ProductActionFilterAttribute();
        }
    }
}
