// Stand-in for the older host's web application: its start. The engine's container (every
// dependency registrar, every consumer), the sample store in memory, the view engine, every route
// provider and then the host's own routes; after a plugin's install or uninstall, the part of them
// that the older host's restart makes again.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using FluentValidation.Mvc;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Web.Framework.Mvc.Routes;
using Nop.Web.Framework.Themes;

namespace NopLegacy.Web
{
    public class MvcApplication : System.Web.HttpApplication
    {
        private static IList<IFilterProvider> hostFilterProviders;

        protected void Application_Start()
        {
            EngineContext.Initialize(false);
            SampleData.InstallIfEmpty(Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "..", "Nop.Web", "App_Data", "sample-data.json"));

            ModelValidatorProviders.Providers.Add(new FluentValidationModelValidatorProvider());
            hostFilterProviders = FilterProviders.Providers.ToList();
            Restart();
        }

        /// <summary>
        /// What the older host's restart makes anew, the rows and the plugins' install state kept: the
        /// cache is emptied, and the view engines, the filter providers and the routes are made again
        /// from every route provider (so each plugin's integrations read its settings anew).
        /// </summary>
        public static void Restart()
        {
            EngineContext.Current.Resolve<ICacheManager>().Clear();

            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new ThemeableRazorViewEngine());
            FilterProviders.Providers.Clear();
            foreach (var provider in hostFilterProviders)
                FilterProviders.Providers.Add(provider);

            var routes = RouteTable.Routes;
            using (routes.GetWriteLock())
            {
                routes.Clear();
                routes.IgnoreRoute("favicon.ico");
                routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
                EngineContext.Current.Resolve<IRoutePublisher>().RegisterRoutes(routes);
                HostRoutes.Register(routes);
            }
        }
    }
}
