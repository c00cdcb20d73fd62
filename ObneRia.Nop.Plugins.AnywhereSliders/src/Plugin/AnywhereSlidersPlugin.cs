/*
 * nopCommerce widget plugin entry point. The base class receives an admin menu, the plugin name,
 * the folder name and the data context. The supported widget zones come from the install helper,
 * keyed by folder name. Every zone renders through the WidgetSlider action of the AnywhereSliders
 * controller, with the zone name passed along. On install, the plugin registers itself as an
 * active widget.
 */
using System.Collections.Generic;
using System.Linq;
using ObneRia.Nop.Plugins.AnywhereSliders.Data;
using ObneRia.Nop.Framework.Plugin;
using Nop.Services.Cms;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Services;
using System.Web.Routing;
using ObneRia.Nop.Plugins.AnywhereSliders.MVC;
using ObneRia.Nop.Framework;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Plugin
{
    public class AnywhereSlidersPlugin : BaseAdminPluginnorveRia, IWidgetPlugin
    {
        private readonly ISliderService sliderService;

        private readonly IInstallHelper installHelper;

        private readonly WidgetSettings widgetSettings;

        private readonly ISettingService settingService;

        /// <summary>
        /// The static menu list is initialized before any instance constructor runs, so passing it
        /// to the base constructor is valid even though it is declared below.
        /// </summary>
        public AnywhereSlidersPlugin(
            AnywhereSlidersObjectContext dbContext,
            ISliderService sliderService,
            IInstallHelper installHelper,
            WidgetSettings widgetSettings,
            ISettingService settingService) : base(AnywhereSlidersPlugin.defaultPluginMenuStructure, PluginNames.PluginName, PluginNames.PluginFolderName, dbContext)
        {
            this.sliderService = sliderService;
            this.installHelper = installHelper;
            this.widgetSettings = widgetSettings;
            this.settingService = settingService;
        }

        /// <summary>
        /// One admin submenu entry, "Sliders", pointing to the slider list page.
        /// </summary>
        private static readonly List<MenuItemnorveRia> defaultPluginMenuStructure = new List<MenuItemnorveRia>()
        {
            new MenuItemnorveRia()
            {
                SubMenuName = "Sliders",
                SubMenuRelativePath = "/Admin/AnywhereSliders/List"
            }
        };

        /// <summary>
        /// Gets widget zones where this widget should be rendered.
        /// </summary>
        /// <returns>Widget zones.</returns>
        public IList<string> GetWidgetZones()
        {
            // The zone list is looked up by plugin folder name and copied into a new list on each
            // call.
            return this.installHelper.GetSupportedWidgetZones(this.PluginFolderName).ToList();
        }

        /// <summary>
        /// Gets a route for provider configuration.
        /// </summary>
        /// <param name="actionName">Action name.</param>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="routeValues">Route values.</param>
        public void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            // All three outputs are null, so the plugin exposes no configuration route; sliders
            // are managed through the admin menu instead.
            controllerName = null;
            actionName = null;
            routeValues = null;
        }

        /// <summary>
        /// Gets a route for displaying widget.
        /// </summary>
        /// <param name="widgetZone">Widget zone where it's displayed.</param>
        /// <param name="actionName">Action name.</param>
        /// <param name="controllerName">Controller name.</param>
        /// <param name="routeValues">Route values.</param>
        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            actionName = "WidgetSlider";
            controllerName = "AnywhereSliders";
            // Namespaces limits controller lookup to the plugin's controllers, avoiding a clash
            // with another AnywhereSliders controller. Setting area to null keeps the route out of
            // any area such as Admin. widgetZone tells the action which zone is being rendered.
            routeValues = new RouteValueDictionary
            {
                { "Namespaces", PluginNames.PluginControllersNamespace },
                { "area", null },
                { "widgetZone", widgetZone }
            };
        }

        protected override void InstallAdditionalSettings()
        {
           // The Contains check keeps a reinstall from adding a duplicate system name. The
           // settings are saved only when the list actually changed.
           if (!this.widgetSettings.ActiveWidgetSystemNames.Contains(PluginNames.PluginSystemName))
           {
               this.widgetSettings.ActiveWidgetSystemNames.Add(PluginNames.PluginSystemName);
               this.settingService.SaveSetting(this.widgetSettings);
           }
        }
    }
}
