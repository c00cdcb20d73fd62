/*
 * Plugin entry point that hands its admin menu, resource name, system name and store URL to the
 * widget base class, and supplies the install, uninstall, configuration-page and widget-rendering
 * hooks. Install creates the mappings for the plugin's entity type and adds the plugin to the
 * active widgets. Uninstall removes those mappings only and leaves the active widget list as it
 * is. Every widget zone is rendered by one view component.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using global::Nop.Core.Domain.Cms;
    using global::Nop.Services.Cms;
    using global::Nop.Services.Configuration;

    using ObneRia.Nop.Framework.Plugin;
    using ObneRia.Nop.Mappings.Services;
    using ObneRia.Nop.Plugins.JCarousel.Components;
    using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;

    /// <summary>
    /// Represents the plugin implementation
    /// </summary>
    public class JCarouselPlugin : BaseAdminWidgetPluginnorveRia
    {
        private readonly IMappingInstallerService _mappingInstallerService;
        private readonly WidgetSettings _widgetSettings;
        private readonly ISettingService _settingService;

        /// <summary>
        /// Always false, and passed to the base constructor as the trial flag.
        /// </summary>
        private static bool IsTrialVersion => false;

        /// <summary>
        /// Static so it can be passed to the base constructor before any instance field is set;
        /// each entry pairs a resource key for the submenu label with a relative admin path.
        /// </summary>
        private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>
        {
            new ()
            {
                SubMenuName = "ObneRia.JCarousel.Admin.Submenus.Settings",
                SubMenuRelativePath = "JCarouselAdmin/Settings"
            },
            new ()
            {
                SubMenuName = "ObneRia.JCarousel.Admin.Submenus.ManageSettings",
                SubMenuRelativePath = "JCarouselAdmin/List"
            }
        };

        /// <summary>
        /// Ctor
        /// </summary>
        public JCarouselPlugin(
            IMappingInstallerService mappingInstallerService,
            WidgetSettings widgetSettings,
            ISettingService settingService)
            : base(MenuItems, Plugin.ResourceName, Plugin.SystemName, IsTrialVersion, Plugin.UrlInStore)
        {
            this._mappingInstallerService = mappingInstallerService;
            this._widgetSettings = widgetSettings;
            this._settingService = settingService;
        }

        public override string GetConfigurationPageUrl()
        {
            // Prefixed with StoreLocation, so the URL follows the current store's base address.
            return $"{this.StoreLocation}Admin/JCarouselAdmin/Settings";
        }

        protected override async Task InstallAdditionalSettingsAsync()
        {
            await this._mappingInstallerService.InstallMappingsForEntityAsync(Plugin.EntityType);

            // The Contains check stops the system name from being added twice and skips the save
            // when the widget is already active.
            if (!this._widgetSettings.ActiveWidgetSystemNames.Contains(Plugin.SystemName))
            {
                this._widgetSettings.ActiveWidgetSystemNames.Add(Plugin.SystemName);
                await this._settingService.SaveSettingAsync(this._widgetSettings);
            }
        }

        protected override async Task UninstallAdditionalSettingsAsync()
        {
            await _mappingInstallerService.UnInstallMappingsForEntityAsync(Plugin.EntityType);
        }

        /// <summary>
        /// The zone argument is ignored.
        /// </summary>
        public override Type GetWidgetViewComponent(string widgetZone)
        {
            return typeof(JCarouselComponent);
        }
    }
}
