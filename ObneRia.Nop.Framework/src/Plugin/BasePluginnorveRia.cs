/*
 * Base for plugins that install from their folder under ~/Plugins/, named by the plugin system
 * name. Install adds missing locale resources from the "Resources" set, then default settings
 * without overwriting, then the subclass's own settings, then the base install. Uninstall runs the
 * subclass step first, then removes the resources and settings, then runs the base uninstall.
 */
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Plugins;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// Base of every plugin of the suite: install adds the plugin's resources and default settings,
    /// then runs its own steps; uninstall removes them again.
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
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            await installHelper.InstallLocaleResourcesAsync(PluginSystemName, "Resources");
            // False keeps values that already exist, for example from an earlier install.
            await installHelper.InstallDefaultPluginSettingsAsync(PluginSystemName, false);
            await InstallAdditionalSettingsAsync();
            await base.InstallAsync();
        }

        public override async Task UninstallAsync()
        {
            // The subclass's own removal runs first, while the default settings and resources are
            // still present.
            await UninstallAdditionalSettingsAsync();
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            await installHelper.UninstallLocaleResourcesAsync(PluginSystemName);
            await installHelper.UninstallDefaultPluginSettingsAsync(PluginSystemName);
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
