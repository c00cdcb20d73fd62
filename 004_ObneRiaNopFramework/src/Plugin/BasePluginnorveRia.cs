using System.Threading.Tasks;
using Nop.Services.Plugins;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// Base of every plugin of the suite: install and uninstall run the plugin's own additional
    /// steps.
    /// </summary>
    public abstract class BasePluginnorveRia : BasePlugin
    {
        protected BasePluginnorveRia(string pluginSystemName)
        {
            PluginSystemName = pluginSystemName;
        }

        public string PluginSystemName { get; }

        public override async Task InstallAsync()
        {
            await InstallAdditionalSettingsAsync();
            await base.InstallAsync();
        }

        public override async Task UninstallAsync()
        {
            await UninstallAdditionalSettingsAsync();
            await base.UninstallAsync();
        }

        protected virtual Task InstallAdditionalSettingsAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task UninstallAdditionalSettingsAsync()
        {
            return Task.CompletedTask;
        }
    }
}
