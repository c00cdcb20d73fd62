/*
 * Wires the Ajax cart plugin into MVC by overriding the base route provider's hooks. It switches
 * automatic integration on or off from stored plugin settings, gives the view engine pairs of
 * plugin controllers and the controllers they duplicate, registers a filter provider with four
 * action filter factories, and maps the admin settings route.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using ObneRia.Nop.Framework.Routing;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.AutomaticIntegration;
using Nop.Core.Configuration;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Framework.ViewEngines;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.ActionFilters;
using ObneRia.Nop.Plugins.AjaxCart.MVC;

namespace ObneRia.Nop.Plugins.AjaxCart
{
	public class RouteProvider : BaseRouteProvider
	{
		protected override void AutomaticIntegration()
		{
            // Settings are resolved from the engine container each time this runs, so the current
            // EnableAutomaticIntegration value is what the helper receives.
            var settings = EngineContext.Current.Resolve<IConfigurationProvider<NopAjaxCartSettings>>().Settings;

			AutomaticIntegrationHelper.SetIntegrationStatus(settings.EnableAutomaticIntegration, 
                AutomaticIntegrationNames.AutomaticIntegrationInfo);
		}

        protected override void RegisterPluginToViewEngine(IViewEnginenorveRia viewEnginenorveRia)
        {
            // Each entry names a plugin controller and the controller it duplicates; the view
            // engine receives both pairs in one call.
            List<DuplicateControllerInfo> duplicateControllers = new List<DuplicateControllerInfo>()
            {
                new DuplicateControllerInfo() 
                {
                    DuplicateControllerName = "ObneRia.AjaxCart.Shopping", 
                    DuplicateOfControllerName = "Shopping"
                },
                new DuplicateControllerInfo() 
                {
                    DuplicateControllerName = "Nop.AjaxCart.Product", 
                    DuplicateOfControllerName = "Nop.Product"
                } 
            };

            viewEnginenorveRia.AddDuplicateControllers(duplicateControllers);
        }

        protected override void RegisterPluginActionFilters()
        {
            GeneralActionFilterProvider filterProvider = new GeneralActionFilterProvider(string.Empty, string.Empty);

            // All four factories go into one provider, which is added to MVC's global providers
            // only after it is filled.
            filterProvider.Add(new CategoryActionFilterFactory());
            filterProvider.Add(new ManufacturerActionFilterFactory());
            filterProvider.Add(new RecentlyAddedActionFilterFactory());
            filterProvider.Add(new RecentlyViewedActionFilterFactory());

            // MVC queries every registered filter provider when it invokes an action, so these
            // factories are consulted globally.
            FilterProviders.Providers.Add(filterProvider);
        }

        /// <summary>
        /// Also the admin menu's path (see AjaxCartPlugin) to the settings page.
        /// </summary>
        protected override void RegisterPluginRoutes(RouteCollection routes)
        {
            // Base routes are mapped first; the settings route is then added to the same
            // collection.
            base.RegisterPluginRoutes(routes);

            // The URL is the plugin system name followed by "/NopAjaxCartAdmin/Settings", and the
            // namespace array limits which NopAjaxCartAdmin controller the route resolves to.
            routes.MapRoute(RouteNames.NopAjaxCartAdmin_Settings, PluginNames.PluginSystemName + "/NopAjaxCartAdmin/Settings",
                new { controller = "NopAjaxCartAdmin", action = "Settings" }, new[] { ControllerNames.Default_Controller_Namespace });
        }

        protected override string PluginSystemName
        {
            get
            {
                // Taken from PluginNames so routing and plugin registration use the same system
                // name.
                return PluginNames.PluginSystemName;
            }
        }
	}
}
