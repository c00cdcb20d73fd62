/*
 * Defines the core plugin as a widget plugin that is hidden from the widget list and has no
 * configuration page. It shows the admin navigation view component in a single zone, the one
 * before the admin search box. At install it adds three locale resource sets, keyed by the same
 * system name that goes to the base constructor, and then runs the base install step.
 */
using ObneRia.Nop.Plugins.Core.Areas.Admin.Components;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Plugin;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.Core
{
    public class ObneRiaCorePlugin : BasePluginnorveRia, IWidgetPlugin
    {
        public ObneRiaCorePlugin() : base("ObneRia.Core")
        {
        }

        /// <summary>
        /// Kept out of the widget list, so admins cannot turn it off there.
        /// </summary>
        public bool HideInWidgetList => true;

        /// <summary>
        /// A null URL gives the plugin no configuration page link.
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            return null;
        }

        public System.Type GetWidgetViewComponent(string widgetZone)
        {
            // The widgetZone argument is not read, so this component is returned for any zone.
            return typeof(AdminNavigationViewComponent);
        }

        public string GetWidgetViewComponentName(string widgetZone)
        {
            return "AdminNavigation";
        }

        public async Task<IList<string>> GetWidgetZonesAsync()
        {
            // Renders only before the admin search box, whatever zone is asked for in the methods
            // above.
            return await Task.FromResult(new List<string> {"admin_searchbox_before"});
        }

        /// <summary>
        /// These three resource sets are installed under "ObneRia.Core", the same name that goes to
        /// the base constructor, so they stay tied to this plugin.
        /// </summary>
        protected override async Task InstallAdditionalSettingsAsync()
        {
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            await installHelper.InstallLocaleResourcesAsync("ObneRia.Core", "ConditionsResources");
            await installHelper.InstallLocaleResourcesAsync("ObneRia.Core", "MappingsResources");
            await installHelper.InstallLocaleResourcesAsync("ObneRia.Core", "SchedulingResources");

            // The base install step runs only after the three resource sets are in place.
            await base.InstallAdditionalSettingsAsync();
        }
    }
}
