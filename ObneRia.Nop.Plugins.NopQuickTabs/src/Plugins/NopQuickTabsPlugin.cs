/*
 * Registers the plugin with its admin base class. The base class receives the display and system
 * names, the plugin's database context and three admin submenu entries: the tab list, product tab
 * assignments and settings.
 */
using Nop.Core.Plugins;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.NopQuickTabs.Database;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Plugins
{
    public class NopQuickTabsPlugin : BaseAdminPluginnorveRia
    {
        /// <summary>
        /// There is one static list, built once and shared by every plugin instance. The paths
        /// differ in letter case, but ASP.NET routing matches URLs without regard to case, so they
        /// still reach the routes that RouteProvider maps.
        /// </summary>
        private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>()
            {
                new MenuItemnorveRia()
                {
                    SubMenuName = "Tabs",
                    SubMenuRelativePath = "Admin/ObneRiaQuickTabs/List"
                },
                new MenuItemnorveRia()
                {
                    SubMenuName = "Tabs in products",
                    SubMenuRelativePath = "admin/obneriaquicktabs/ProductTabs/List"
                },
                new MenuItemnorveRia()
                {
                    SubMenuName = "Settings",
                    SubMenuRelativePath = "admin/ObneRiaQuickTabs/Setting"
                }
            };

        public NopQuickTabsPlugin(NopQuickTabsObjectContext dbContext)
            : base(MenuItems, Names.PluginName, Names.PluginSystemName, dbContext)
        {
        }
    }
}
