/*
 * Binds the Catalog controller's Manufacturer action to ManufacturerActionFilterAttribute. Each
 * GetActionFilterAttribute call creates a new instance, so cached services and template are per
 * instance.
 */
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    public class ManufacturerActionFilterFactory : ObneRia.Nop.Framework.ActionFilters.IControllerActionFilterFactory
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
                return "Manufacturer";
            }
        }

        public ActionFilterAttribute GetActionFilterAttribute()
        {
            return new ManufacturerActionFilterAttribute();
        }
    }
}
