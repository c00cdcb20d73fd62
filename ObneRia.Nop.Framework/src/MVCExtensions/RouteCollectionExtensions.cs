/*
 * Extension methods on the MVC route table. One appends controller namespaces to a route that is
 * already registered, and two map routes tagged with the Admin area. One of those prefixes the URL
 * with Admin/; the other moves the new route to the front of the table.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace ObneRia.Nop.Framework.MVCExtensions
{
    public static class RouteCollectionExtensions
    {
        /// <summary>
        /// Requires a route registered under routeName that is a Route and already carries a string
        /// array in its Namespaces data token.
        /// </summary>
        public static void AddControllerNamespacesToRoute(
            this RouteCollection routes, string routeName, string[] namespacesToAdd)
        {
            if (string.IsNullOrEmpty(routeName))
            {
                throw new ArgumentNullException("routeName");
            }

            if (namespacesToAdd == null)
            {
                throw new ArgumentNullException("namespacesToAdd");
            }

            Route route = routes[routeName] as Route;

            var existingNamespaces = route.DataTokens["Namespaces"] as string[];
            var existingNamespacesList = existingNamespaces.ToList();

            // New namespaces are appended after the existing ones, and duplicates are kept.
            existingNamespacesList.AddRange(namespacesToAdd);

            route.DataTokens["Namespaces"] = existingNamespacesList.ToArray();
        }

        public static Route MapAdminRoute(this RouteCollection routes, string name, string url, object defaults, string[] namespaces)
        {
            // For example, url Plugin/Configure becomes Admin/Plugin/Configure.
            string prefixedWithAdmin = "Admin/" + url;

            Route route = routes.MapRoute(name, prefixedWithAdmin, defaults, namespaces);

            route.DataTokens.Add("area", "Admin");

            return route;
        }

        public static Route MapAdminRouteBeforeDefaultAdminRoute(this RouteCollection routes, string name, string url, object defaults, string[] namespaces)
        {
            // DataTokens area.

            Route route = routes.MapRoute(name, url, defaults, namespaces);

            route.DataTokens.Add("area", "Admin");

            // MapRoute appended the route at the end. Moving it to index 0 makes it match before
            // every route registered earlier.
            routes.Remove(route);
            routes.Insert(0, route);

            return route;
        }  
    }
}
