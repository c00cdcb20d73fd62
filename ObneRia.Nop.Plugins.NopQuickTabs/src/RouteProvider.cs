/*
 * Maps the plugin's admin routes and switches automatic view integration on or off from the stored
 * tab settings. The overridden members plug the plugin's system name, integration step and routes
 * into BaseRouteProvider.
 */
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Core.Helpers;
using ObneRia.Nop.Framework.AutomaticIntegration;
using ObneRia.Nop.Framework.MVCExtensions;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using System;
using System.Web.Routing;

namespace ObneRia.Nop.Plugins.NopQuickTabs
{
    public class RouteProvider : BaseRouteProvider
    {
        protected override string PluginSystemName
        {
            get
            {
                return Names.PluginSystemName;
            }
        }

        private static Boolean IsAutomaticIntegrationEnabled()
        {
            // Settings are read only when PluginHelper reports that routes may be registered for
            // this plugin. Otherwise the result is false, so integration stays off and the
            // container is never touched.
            if (PluginHelper.IsSafeToRegisterRoutes(Names.PluginSystemName))
            {
                var tabSettings = EngineContext.Current.Resolve<IConfigurationProvider<TabSettings>>();
                var customSettings = tabSettings.Settings;

                return customSettings.EnableAutomaticIntegration;
            }

            return false;
        }

        protected override void AutomaticIntegration()
        {
            // Passes the on/off flag together with the plugin's integration flags from Names.
            AutomaticIntegrationHelper.SetIntegrationStatus(
                IsAutomaticIntegrationEnabled(),
                Names.AutomaticIntegrationInfo);
        }

        /// <summary>
        /// The admin menu's addresses (Admin/ObneRiaQuickTabs/...) reach the tab and product tab
        /// admin controllers.
        /// </summary>
        protected override void RegisterPluginRoutes(RouteCollection routes)
        {
            // Base routes are added first. After them come the explicit ProductTabs/List route and
            // a catch-all ObneRiaQuickTabs/{action} route that defaults to TabAdmin.List, so
            // ObneRiaQuickTabs/Setting reaches TabAdmin's Setting action.
            base.RegisterPluginRoutes(routes);
            // The two-segment ProductTabs/List address cannot match the one-segment {action}
            // pattern below, so it needs its own route to ProductTabAdmin.
            routes.MapAdminRoute(Names.RouteAdminProductTabsList, "ObneRiaQuickTabs/ProductTabs/List", new { controller = "ProductTabAdmin", action = "List" }, new[] { Names.ControllersNamespace });
            routes.MapAdminRoute(Names.RouteAdminTabsList, "ObneRiaQuickTabs/{action}", new { controller = "TabAdmin", action = "List" }, new[] { Names.ControllersNamespace });
        }
    }
}
