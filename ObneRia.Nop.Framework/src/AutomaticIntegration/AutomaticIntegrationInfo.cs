/*
 * Names a plugin and flags which of its view folders to integrate.
 */
namespace ObneRia.Nop.Framework.AutomaticIntegration
{
    public struct AutomaticIntegrationInfo
    {
        public string PluginSystemName;

        public bool IntegrateView;

        public bool IntegratePartialView;

        public bool IntegrateSharedView;
    }
}
