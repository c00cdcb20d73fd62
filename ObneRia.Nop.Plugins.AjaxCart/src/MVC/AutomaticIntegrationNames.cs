/*
 * Holds one static AutomaticIntegrationInfo under the plugin system name that turns on integration
 * for partial views only, leaving regular and shared views off.
 */
using ObneRia.Nop.Framework.AutomaticIntegration;

namespace ObneRia.Nop.Plugins.AjaxCart.MVC
{
    public class AutomaticIntegrationNames
    {
        public AutomaticIntegrationNames()
        {
        }

        public static AutomaticIntegrationInfo AutomaticIntegrationInfo = new AutomaticIntegrationInfo()
        {
            PluginSystemName = PluginNames.PluginSystemName,
            IntegrateView = false,
            IntegratePartialView = true,
            IntegrateSharedView = false
        };
    }
}
