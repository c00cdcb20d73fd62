using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Web.Framework.Mvc.Routes;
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
