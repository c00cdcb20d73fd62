/*
 * Sets up the core plugin when routes register: it keeps the plugin in the active widget list,
 * installs three named locale resource sets and adds one store-theme action filter to the
 * providers list. Constructing it also rebuilds the permission records of every installed
 * BaseAdminPluginnorveRia plugin and blocks until that finishes, so the services resolved through
 * EngineContext must already be available.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.Core.ActionFilters;
using Nop.Web.Framework.Mvc.Routing;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Collections.Generic;
using System.Linq;
using Nop.Services.Plugins;
using ObneRia.Nop.Framework.Plugin;
#region Nop :: ObneRia
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Framework.ActionFilters;
#endregion

namespace ObneRia.Nop.Plugins.Core.Infrastructure
{
    /// <summary>
    /// Represents provider that provides routes.
    /// </summary>
    public class RouteProvider : BaseRouteProvider
    {
        protected override async Task CheckBackwardCompatibilityAsync()
        {
            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
            // Saves only when the name is missing, so repeated starts do not rewrite the setting;
            // the check is the list's exact string match.
            if (!widgetSettings.ActiveWidgetSystemNames.Contains(this.PluginSystemName))
            {
                widgetSettings.ActiveWidgetSystemNames.Add(this.PluginSystemName);
                await EngineContext.Current.Resolve<ISettingService>().SaveSettingAsync(widgetSettings);
            }

            await base.CheckBackwardCompatibilityAsync();
        }

        protected override async Task InstallMissingResourcesAsync()
        {
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            // The plugin's own resource sets are loaded by name before the base implementation
            // runs.
            await installHelper.InstallLocaleResourcesAsync(this.PluginSystemName, "ConditionsResources");
            await installHelper.InstallLocaleResourcesAsync(this.PluginSystemName, "MappingsResources");
            await installHelper.InstallLocaleResourcesAsync(this.PluginSystemName, "SchedulingResources");

            await base.InstallMissingResourcesAsync();
        }

        protected override void RegisterPluginActionFilters(IList<IFilterProvider> providers)
        {
            var generalActionFilterProvider = new GeneralActionFilterProvider("", "");
            generalActionFilterProvider.Add(new SetStoreThemeActionFilterFactory());

            // The provider holds one factory; any further plugin-wide filter would be added to it
            // before this line.
            providers.Add(generalActionFilterProvider);
        }

        /// <summary>
        /// Gaining executing order for this route provider.
        /// </summary>
        public override int Priority => 10; //We need this route to be first

        private async Task RegeneratePluginPermissionsAsync()
        {
            var adminPlugins = (await EngineContext.Current.Resolve<IPluginService>()
                .GetPluginsAsync<BaseAdminPluginnorveRia>(LoadPluginsMode.InstalledOnly)).ToList();

            foreach (var plugin in adminPlugins)
            {
                await plugin.SetupPermissionRecordsAsync();
            }
        }

        public RouteProvider() : base(true)
        {
            // Wait blocks the constructor until every plugin's SetupPermissionRecordsAsync has
            // completed, and an exception from any of them surfaces here wrapped in an
            // AggregateException.
            RegeneratePluginPermissionsAsync().Wait();
        }

        /// <summary>
        /// This name is the key for both the widget list entry and the resource installs above.
        /// </summary>
        protected override string PluginSystemName => "ObneRia.Core";
    }
}
