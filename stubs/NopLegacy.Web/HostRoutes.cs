// Stand-in for the older host's web application: its routes. A page of the store is found by its
// slug (/{SeName}); the named routes "Category", "Manufacturer" and "Product" only build such URLs.
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Seo;

namespace NopLegacy.Web
{
    public static class HostRoutes
    {
        private static readonly string[] StoreNamespaces = { "Nop.Web.Controllers" };

        public static void Register(RouteCollection routes)
        {
            routes.MapRoute("HomePage", "", new { controller = "Home", action = "Index" }, StoreNamespaces);
            routes.MapRoute("ShoppingCart", "cart", new { controller = "ShoppingCart", action = "Cart" }, StoreNamespaces);
            var admin = routes.MapRoute("Admin", "Admin/{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }, new[] { "Nop.Admin.Controllers" });
            admin.DataTokens["area"] = "Admin";
            routes.Add("GenericUrl", new GenericPathRoute("{generic_se_name}", new MvcRouteHandler()) { DataTokens = new RouteValueDictionary { { "Namespaces", StoreNamespaces } } });
            MapSlugRoute(routes, "Category", "Catalog", "Category");
            MapSlugRoute(routes, "Manufacturer", "Catalog", "Manufacturer");
            MapSlugRoute(routes, "Product", "Catalog", "Product");
            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional }, StoreNamespaces);
        }

        private static void MapSlugRoute(RouteCollection routes, string name, string controller, string action)
        {
            routes.MapRoute(name, "{SeName}", new { controller, action }, new { outgoing = new OutgoingOnly() }, StoreNamespaces);
        }

        private class OutgoingOnly : IRouteConstraint
        {
            public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values, RouteDirection routeDirection)
            {
                return routeDirection == RouteDirection.UrlGeneration;
            }
        }
    }

    /// <summary>
    /// Matches a slug of the URL records: the page of its entity (category, manufacturer, product).
    /// </summary>
    public class GenericPathRoute : Route
    {
        public GenericPathRoute(string url, IRouteHandler routeHandler)
            : base(url, routeHandler)
        {
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var data = base.GetRouteData(httpContext);
            if (data == null)
                return null;
            var slug = (string)data.Values["generic_se_name"];
            var record = EngineContext.Current.Resolve<IUrlRecordService>().GetBySlug(slug);
            if (record == null)
                return null;
            switch (record.EntityName)
            {
                case "Category":
                    return Values(data, "Catalog", "Category", "categoryId", record);
                case "Manufacturer":
                    return Values(data, "Catalog", "Manufacturer", "manufacturerId", record);
                case "Product":
                    return Values(data, "Catalog", "Product", "productId", record);
                default:
                    return null;
            }
        }

        private static RouteData Values(RouteData data, string controller, string action, string idName, UrlRecord record)
        {
            data.Values["controller"] = controller;
            data.Values["action"] = action;
            data.Values[idName] = record.EntityId;
            data.Values["SeName"] = record.Slug;
            return data;
        }

        /// <summary>
        /// Unlike System.Web's Route, which builds "/{generic_se_name}" when that value is given,
        /// this route builds no URL; links to these pages come from the named slug routes.
        /// </summary>
        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }
}
