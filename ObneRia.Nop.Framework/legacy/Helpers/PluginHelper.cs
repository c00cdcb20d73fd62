using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

namespace ObneRia.Nop.Core.Helpers
{
    public static class PluginHelper
    {
        public static bool IsPluginInstalled(string systemName)
        {
            return EngineContext.Current.Resolve<IPluginFinder>().GetPluginDescriptorBySystemName(systemName) != null;
        }

        /// <summary>
        /// A plugin's route-time setup reads its settings: only once it is installed.
        /// </summary>
        public static bool IsSafeToRegisterRoutes(string pluginSystemName)
        {
            return IsPluginInstalled(pluginSystemName);
        }
    }
}
