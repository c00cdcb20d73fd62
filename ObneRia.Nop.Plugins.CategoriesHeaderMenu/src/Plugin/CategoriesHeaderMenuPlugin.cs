/*
 * Registers the header menu as a widget plugin and tells the platform where its configuration page
 * and its display action are. The static menu list and the area and system names go to the shared
 * admin plugin base. Widget zones come from the install helper for the plugin's folder. The
 * display route sends every zone to the same storefront action.
 */
using Nop.Core.Domain.Cms;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Linq.Expressions;
using Nop.Services.Configuration;
using System.Web.Routing;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models;
namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Plugin
{
    public class CategoriesHeaderMenuPlugin : BaseAdminPluginnorveRia, IWidgetPlugin
    {
        /// <summary>
        /// Adds one Settings entry that points at the admin controller's Settings action.
        /// </summary>
        private readonly static List<MenuItemnorveRia> MENU_ITEMS = new List<MenuItemnorveRia>()
        {
            new MenuItemnorveRia()
           {
               SubMenuName = "Settings",
               SubMenuRelativePath = "Admin/CategoriesHeaderMenuAdmin/Settings"
           }
        };

        private readonly IInstallHelper installHelper;
        private readonly ISettingService settingService;

        public CategoriesHeaderMenuPlugin(IInstallHelper installHelper, ISettingService settingService)
            : base(MENU_ITEMS, "ObneRia.CategoriesHeaderMenu", "ObneRia.Nop.Plugins.CategoriesHeaderMenu")
        {
            this.installHelper = installHelper;
            this.settingService = settingService;
        }

        public IList<string> GetWidgetZones()
        {
            return this.installHelper.GetSupportedWidgetZones(this.PluginFolderName).ToList();
        }

        public void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            controllerName = "CategoriesHeaderMenuAdmin";
            actionName = "Settings";
            routeValues = null;
        }

        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            actionName = "CategoriesHeaderMenu";
            controllerName = "CategoriesHeaderMenu";

            RouteValueDictionary newRouteValues = new RouteValueDictionary();
            // The area value routes the request into the plugin's own area. The zone name is
            // passed along, but the menu action takes no parameters and does not read it.
            newRouteValues.Add("area", "ObneRia.CategoriesHeaderMenu");
            newRouteValues.Add("storeId", null);
            newRouteValues.Add("widgetZone", widgetZone);
            routeValues = newRouteValues;
        }
    }
}
