// Stand-in for the older host's web application: its start (routes, container, view engine).
using System.Web.Mvc;
using System.Web.Routing;

namespace NopLegacy.Web
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("HomePage", "", new { controller = "Home", action = "Index" });
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { id = UrlParameter.Optional });
        }
    }
}
