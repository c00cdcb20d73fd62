using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using Nop.Services.Configuration;
using Nop.Web.Framework.Mvc.Routes;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Framework.MVCExtensions;
using ObneRia.Nop.Framework.ViewEngines;

namespace ObneRia.Nop.Framework.Routing
{
    /// <summary>
    /// Registers a plugin's (or theme's) part of the application when the routes are made: its
    /// theme integration, its place in the suite's view engine, its automatic integration, its action
    /// filters, then the routes of its controllers.
    /// </summary>
    public abstract class BaseRouteProvider : IRouteProvider
    {
        protected BaseRouteProvider()
            : this(false, string.Empty, false)
        {
        }

        /// <summary>
        /// A theme gives whether it is integrated with the ajax cart, its top menu partial and
        /// whether its cart page has a side bar. A plugin gives as second argument the area or the
        /// controllers' namespace that its display route names: an area is carried by its public route.
        /// </summary>
        protected BaseRouteProvider(bool themeIntegratedWithAjaxCart, string themeTopMenuPartial, bool themeHasSideBarOnShoppingCart)
        {
            ThemeIntegratedWithAjaxCart = themeIntegratedWithAjaxCart;
            ThemeTopMenuPartial = themeTopMenuPartial;
            ThemeHasSideBarOnShoppingCart = themeHasSideBarOnShoppingCart;
        }

        protected bool ThemeIntegratedWithAjaxCart { get; private set; }

        protected string ThemeTopMenuPartial { get; private set; }

        protected bool ThemeHasSideBarOnShoppingCart { get; private set; }

        protected abstract string PluginSystemName { get; }

        public virtual int Priority
        {
            get { return 0; }
        }

        public void RegisterRoutes(RouteCollection routes)
        {
            CheckThemePluginIntegrationSettings();
            RegisterPluginToViewEngine(System.Web.Mvc.ViewEngines.Engines.OfType<IViewEnginenorveRia>().FirstOrDefault());
            AutomaticIntegration();
            RegisterPluginActionFilters();
            RegisterPluginRoutes(routes);
        }

        protected virtual void CheckThemePluginIntegrationSettings()
        {
        }

        /// <summary>
        /// When the theme's plugin (by its system name) is there and its integration settings
        /// (TSettings) are not stored yet, stores them: made by the factory from the integration
        /// settings shared by the themes, integrated with the ajax cart as the theme says.
        /// </summary>
        protected void CheckThemePluginIntegrationSettingsByPluginName<TSettings>(Func<ThemePluginsIntegrationSettings, TSettings> createSettings)
            where TSettings : ThemePluginsIntegrationSettings, new()
        {
            if (EngineContext.Current.Resolve<IPluginFinder>().GetPluginDescriptorBySystemName(PluginSystemName, false) == null)
            {
                return;
            }

            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var prefix = typeof(TSettings).Name + ".";
            if (settingService.GetAllSettings().Any(s => s.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            var settings = createSettings(settingService.LoadSetting<ThemePluginsIntegrationSettings>());
            settings.IntegrateNopAjaxCart = ThemeIntegratedWithAjaxCart;
            settingService.SaveSetting(settings);
        }

        /// <summary>
        /// The suite's view engine, or null while none is registered.
        /// </summary>
        protected virtual void RegisterPluginToViewEngine(IViewEnginenorveRia viewEnginenorveRia)
        {
        }

        protected virtual void AutomaticIntegration()
        {
        }

        protected virtual void RegisterPluginActionFilters()
        {
        }

        /// <summary>
        /// The plugin's controllers (those of this provider's assembly) are reached by
        /// "Admin/{controller}/{action}/{id}" in the Admin area and by "{controller}/{action}/{id}", both
        /// put before the other routes; both look in their namespaces only.
        /// </summary>
        protected virtual void RegisterPluginRoutes(RouteCollection routes)
        {
            var controllers = GetType().Assembly.GetTypes()
                .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .ToList();

            if (!controllers.Any())
            {
                return;
            }

            var namespaces = controllers.Select(t => t.Namespace).Distinct().ToArray();
            var controllerNames = new { controller = string.Join("|", controllers.Select(t => t.Name.Substring(0, t.Name.Length - "Controller".Length))) };
            var defaults = new { action = "Index", id = UrlParameter.Optional };

            var adminRoute = routes.MapAdminRouteBeforeDefaultAdminRoute(PluginSystemName + ".Admin", "Admin/{controller}/{action}/{id}", defaults, namespaces);
            adminRoute.Constraints = new RouteValueDictionary(controllerNames);
            adminRoute.DataTokens["UseNamespaceFallback"] = false;

            var publicRoute = routes.MapRoute(PluginSystemName, "{controller}/{action}/{id}", defaults, controllerNames, namespaces);
            publicRoute.DataTokens["UseNamespaceFallback"] = false;
            routes.Remove(publicRoute);
            routes.Insert(0, publicRoute);

            if (!string.IsNullOrEmpty(ThemeTopMenuPartial) && !namespaces.Contains(ThemeTopMenuPartial))
            {
                publicRoute.DataTokens["area"] = ThemeTopMenuPartial;
            }
        }
    }
}
