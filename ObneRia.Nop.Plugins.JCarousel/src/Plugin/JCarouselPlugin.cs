/*
 * Registers JCarousel as a nopCommerce widget plugin with one admin menu entry that leads to the
 * carousel list. It reports its supported widget zones through the install helper and sends every
 * zone to the same display action, passing the zone along. On install, it adds itself to the
 * active widget list if it is not already there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Routing;
using Nop.Core.Domain.Cms;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Plugins.JCarousel.Data;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Plugins.JCarousel.Plugin
{
    internal class JCarouselPlugin : BaseAdminPluginnorveRia, IWidgetPlugin
    {
        private readonly IInstallHelper _installHelper;
        private readonly WidgetSettings _widgetSettings;
        private readonly ISettingService _settingService;
      
        /// <summary>
        /// The static MenuItems list is initialized before any instance is built, so it is already
        /// populated when passed to the base constructor, even though it is declared below.
        /// </summary>
        public JCarouselPlugin(JCarouselObjectContext dbContext, IInstallHelper installHelper, WidgetSettings widgetSettings, ISettingService settingService)
            : base(MenuItems, "Nop JCarousel", "ObneRia.Nop.Plugins.JCarousel", dbContext)
        {             
            this._installHelper = installHelper;
            this._widgetSettings = widgetSettings;
            this._settingService = settingService;
        }
    
        private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>
            {
                 new MenuItemnorveRia()
                {
                    SubMenuName = "Manage JCarousels",
                    SubMenuRelativePath = "JCarouselAdmin/List"
                }
            };

        public IList<string> GetWidgetZones()
        {
            // Zones come from the install helper for this plugin's folder, copied into a new list.
            return this._installHelper.GetSupportedWidgetZones(this.PluginFolderName).ToList();
        }

        public void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            // All three outputs are null, so no configuration route is offered; the carousels are
            // managed through the menu entry instead.
            controllerName = null;
            actionName = null;
            routeValues = null;
        }

        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            actionName = "WidgetJCarousel";
            controllerName = "JCarousel";
            // The zone name is passed as a route value so the action can pick the carousels for
            // that zone. The null area targets the root area, and Namespaces limits controller
            // lookup to the plugin's controllers.
            routeValues = new RouteValueDictionary()
            {
                { "Namespaces", "ObneRia.Nop.Plugins.JCarousel.Controllers" },
                { "area", null },
                {"widgetZone", widgetZone}
            };
        }

        protected override void InstallAdditionalSettings()
        {
            // The membership check keeps reinstalls from adding a duplicate entry, and settings
            // are saved only when the list actually changed.
            if (!this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.JCarousel"))
            {
                this._widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.JCarousel");
                this._settingService.SaveSetting(this._widgetSettings);
            }
        }

    }
}
