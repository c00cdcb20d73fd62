// Stand-in for the older host's web application: its start. The engine's container (every
// dependency registrar, every consumer), the sample store in memory, the view engine, every route
// provider and then the host's own routes.
using System.IO;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using FluentValidation.Mvc;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Web.Framework.Mvc.Routes;
using Nop.Web.Framework.Themes;

namespace NopLegacy.Web
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            EngineContext.Initialize(false);
            SampleData.InstallIfEmpty(Path.Combine(HostingEnvironment.ApplicationPhysicalPath, "..", "Nop.Web", "App_Data", "sample-data.json"));

            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new ThemeableRazorViewEngine());
            ModelValidatorProviders.Providers.Add(new FluentValidationModelValidatorProvider());

            var routes = RouteTable.Routes;
            routes.IgnoreRoute("favicon.ico");
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            EngineContext.Current.Resolve<IRoutePublisher>().RegisterRoutes(routes);
            HostRoutes.Register(routes);
        }
    }
}
