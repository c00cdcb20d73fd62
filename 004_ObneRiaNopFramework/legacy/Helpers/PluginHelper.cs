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
    }
}
