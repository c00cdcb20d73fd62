/*
 * Sets up MVC for this plugin. It reports the plugin's system name and returns a priority of 10.
 * It puts its own view engine at the front of the global engine list. It also adds a filter
 * provider that attaches the widget filter to the widget zone action.
 */
using System.Data.Entity;
using System.Web.Mvc;
using Nop.Core.Plugins;
using ObneRia.Nop;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Framework.ViewEngines;
using ObneRia.Nop.Plugins.Core.ActionFilters;

namespace ObneRia.Nop.Plugins.Core
{
    public class RouteProvider : BaseRouteProvider
    {
        public RouteProvider()
            : base(false, string.Empty, false)
        {
            
        }

        public override int Priority
        {
            get 
            {
                return 10;
            }
        }

        protected override void RegisterPluginToViewEngine(IViewEnginenorveRia viewEnginenorveRia)
        {
            // Inserting at index 0 means MVC asks this engine for views before any engine already
            // registered.
            ViewEngines.Engines.Insert(0, new ViewEnginenorveRia());
        }

        /// <summary>
        /// The widget filter appends the page builder's styles and scripts to each widget zone.
        /// </summary>
        protected override void RegisterPluginActionFilters()
        {
            // The provider takes the widget factory, which limits the filter to the Widget
            // controller's WidgetsByZone action.
            var filterProvider = new ObneRia.Nop.Framework.ActionFilters.GeneralActionFilterProvider(string.Empty, string.Empty);
            filterProvider.Add(new WidgetActionFilterFactory());
            // Adding the provider to the global collection lets MVC ask it for filters on every
            // action it runs.
            FilterProviders.Providers.Add(filterProvider);
        }

        protected override string PluginSystemName
        {
            get 
            {
                // Reuses the plugin class's constant, so the name stays the same in both places.
                return Plugin.ObneRiaCorePlugin.SystemName;
            }
        }
    }
}
