/*
 * Registers the plugin's MVC action filters. One provider holds the category, product and
 * manufacturer filter factories and is added to the global filter provider list.
 */
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Plugins.SmartSEO.Services;
using System;
using System.Web.Mvc;
using System.Web.Routing;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    public class RouteProvider : BaseRouteProvider
    {
        protected override string PluginSystemName
        {
            get
            {
                // Same string as PluginNames.PluginSystemName.
                return "ObneRia.Nop.Plugins.SmartSEO";
            }
        }

        protected override void RegisterPluginActionFilters()
        {
            GeneralActionFilterProvider generalActionFilterProvider = new GeneralActionFilterProvider(String.Empty, String.Empty);
            generalActionFilterProvider.Add(new ObneRia.Nop.Plugins.SmartSEO.ActionFilters.CategoryActionFilterFactory());
            generalActionFilterProvider.Add(new ObneRia.Nop.Plugins.SmartSEO.ActionFilters.ProductActionFilterFactory());
            generalActionFilterProvider.Add(new ObneRia.Nop.Plugins.SmartSEO.ActionFilters.ManufacturerActionFilterFactory());

            // FilterProviders.Providers is process-wide, so each call to this method appends one
            // more provider, which MVC consults for every action.
            FilterProviders.Providers.Add(generalActionFilterProvider);
        }
    }
}
