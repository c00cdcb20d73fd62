using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// Base of every plugin of the suite: install adds the resources and default settings of its
    /// folder, then runs its own steps; uninstall runs its own steps, then removes them again.
    /// </summary>
    public abstract class BasePluginnorveRia : BasePlugin
    {
        protected BasePluginnorveRia(string pluginSystemName)
        {
            PluginSystemName = pluginSystemName;
            PluginFolderName = pluginSystemName;
        }

        public string PluginSystemName { get; private set; }

        public string PluginFolderName { get; protected set; }

        public override void Install()
        {
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            installHelper.InstallLocaleResources(PluginFolderName, "Resources");
            installHelper.InstallDefaultPluginSettings(PluginFolderName, false);
            InstallAdditionalSettings();
            base.Install();
        }

        public override void Uninstall()
        {
            UninstallAdditionalSettings();
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            installHelper.UninstallDefaultPluginSettings(PluginFolderName);
            installHelper.UninstallLocaleResources(PluginFolderName);
            base.Uninstall();
        }

        protected virtual void InstallAdditionalSettings()
        {
        }

        protected virtual void UninstallAdditionalSettings()
        {
        }
    }
}
