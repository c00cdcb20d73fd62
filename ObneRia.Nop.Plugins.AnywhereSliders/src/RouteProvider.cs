/*
 * Registers the plugin's routes through the shared base provider, scoped to the plugin controllers
 * namespace and keyed by the plugin system name.
 */
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Plugins.AnywhereSliders.MVC;

namespace ObneRia.Nop.Plugins.AnywhereSliders
{
    public class RouteProvider : BaseRouteProvider
    {
        public RouteProvider() : base(true, PluginNames.PluginControllersNamespace, true)
        {
        }

        protected override string PluginSystemName
        {
            get
            {
                return PluginNames.PluginSystemName;
            }
        }
    }
}
