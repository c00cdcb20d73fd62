/*
 * Sets up the AJAX filters plugin's routing: besides the base provider's registrations, it adds a
 * named route to its own controller's filtered-products action and registers a filter provider
 * that attaches the category action filter.
 */
using System.Web.Mvc;
using System.Web.Routing;
using ObneRia.Nop.AjaxFilters.ActionFilters;
using ObneRia.Nop.AjaxFilters.MVC;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.Routing;

namespace ObneRia.Nop.AjaxFilters
{
    /// <summary>
    /// The plugin's controllers, the named route of the filtered products, and the filter that
    /// hides the store's own category filters.
    /// </summary>
    public class RouteProvider : BaseRouteProvider
    {
        public RouteProvider()
            : base(false, ControllerNames.PluginControllerNamespace, false)
        {
        }

        protected override string PluginSystemName
        {
            get { return PluginNames.PluginSystemName; }
        }

        protected override void RegisterPluginActionFilters()
        {
            // Empty names leave the provider unbound, so the factory's own Catalog/Category names
            // decide where its filter applies.
            var filterProvider = new GeneralActionFilterProvider(string.Empty, string.Empty);
            filterProvider.Add(new CategoryActionFilterFactory());
            FilterProviders.Providers.Add(filterProvider);
        }

        protected override void RegisterPluginRoutes(RouteCollection routes)
        {
            base.RegisterPluginRoutes(routes);
            // The namespace array restricts controller lookup to the plugin's namespace, so
            // another CatalognorveRia controller cannot take this route.
            routes.MapRoute(RouteNames.CatalognorveRia_GetFilteredProducts, "CatalognorveRia/GetFilteredProducts",
                new { controller = "CatalognorveRia", action = "GetFilteredProducts" }, new[] { ControllerNames.PluginControllerNamespace });
        }
    }
}
