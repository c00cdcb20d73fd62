/*
 * Registers the Ajax filters as both an admin plugin and a widget plugin. It reports the widget
 * zones it supports, names the controller action that renders the widget, and adds or clears its
 * settings on install and uninstall. The constructor passes a static menu list and the plugin's
 * names to the base class, then keeps the injected install helper and settings services for later
 * calls. At render time, the display route reads the category, controller, manufacturer and
 * product values from the current request's route data to decide which values to pass on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Routing;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Directory;
using Nop.Core.Plugins;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.MVC;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.AjaxFilters.Plugin
{
    public class AjaxFiltersPlugin
        : BaseAdminPluginnorveRia, IPlugin, IWidgetPlugin
    {
        #region Fields

        private readonly IInstallHelper InstallHelper;
        private readonly WidgetSettings widgetSettings;
        private readonly ISettingService settingService;
        private readonly NopAjaxFiltersSettings nopAjaxFilterSettings;

        #endregion

        #region Ctor

        /// <summary>
        /// A constructor initializer can use only static members, which is why the menu items live
        /// in a static field. The base call runs before the field assignments below.
        /// </summary>
        public AjaxFiltersPlugin(
            IInstallHelper installHelper,
            WidgetSettings widgetSettings,
            ISettingService settingService,
            NopAjaxFiltersSettings nopAjaxFiltersSettings)
            :
            base(PluginMenuItems,
            PluginNames.PluginName,
            PluginNames.PluginSystemName,
            null)
        {
            this.InstallHelper = installHelper;
            this.widgetSettings = widgetSettings;
            this.settingService = settingService;
            this.nopAjaxFilterSettings = nopAjaxFiltersSettings;
        }

        #endregion

        #region Methods

        public IList<string> GetWidgetZones()
        {
            // The zones come from the install helper for the plugin folder name inherited from the
            // base class. ToList copies them into a new list on each call.
            return this.InstallHelper.GetSupportedWidgetZones(this.PluginFolderName).ToList();
        }

        public void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            // Every out parameter must be assigned before the method returns. Setting all three to
            // null means this method names no configuration action.
            controllerName = null;
            actionName = null;
            routeValues = null;
        }

        public void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues)
        {
            // These defaults hold when a route value is missing or does not parse: 0 for both ids
            // and an empty controller name.
            Int32 categoryId = 0;
            String controllerActionName = String.Empty;
            Int32 manufacturerId = 0;

            // When no key matches, FirstOrDefault over the route value pairs returns a pair whose
            // key and value are null, and the null checks below rely on that. The match on Key is
            // case-sensitive, so only "categoryId" in this exact casing is found.
            KeyValuePair<string, object> categoryIdInRouteData = HttpContext.Current.Request.RequestContext.RouteData.Values.FirstOrDefault(m => m.Key.Equals("categoryId"));
            KeyValuePair<string, object> controllerNameInRouteData = HttpContext.Current.Request.RequestContext.RouteData.Values.FirstOrDefault(m => m.Key.Equals("controller"));
            KeyValuePair<string, object> manufacturerIdInRouteData = HttpContext.Current.Request.RequestContext.RouteData.Values.FirstOrDefault(m => m.Key.Equals("manufacturerId"));
            // Only the presence of productId matters; its value is never parsed.
            KeyValuePair<string, object> productIdInRouteData = HttpContext.Current.Request.RequestContext.RouteData.Values.FirstOrDefault(m => m.Key.Equals("productId"));

            if (categoryIdInRouteData.Value != null)
            {
                // TryParse writes 0 when it fails, so "12" yields 12 and "abc" yields 0, and its
                // return value is not checked.
                Int32.TryParse(categoryIdInRouteData.Value.ToString(), out categoryId);
            }

            if (controllerNameInRouteData.Value != null)
            {
                controllerActionName = controllerNameInRouteData.Value.ToString();
            }

            if (manufacturerIdInRouteData.Value != null)
            {
                Int32.TryParse(manufacturerIdInRouteData.Value.ToString(), out manufacturerId);
            }

            // Off a product page (no productId) the richer route is taken: category, controller
            // name and manufacturer are added to name, arguments and zone. On a product page only
            // those three base values are passed.
            if (productIdInRouteData.Value == null)
            {
                // Example: on a route with categoryId "5", controller "Catalog" and no productId,
                // the values passed are category id 5, controller name "Catalog" and manufacturer
                // id 0, along with the widget name, null arguments and the zone.
                actionName = NopWidgetActions.RenderWidget;
                controllerName = "NopAjaxFilters";
                RouteValueDictionary widgetInProductDetailDisplayRouteValues = new RouteValueDictionary();
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetName, NopWidget.AjaxFilters);
                // The arguments entry is added with a null value, which RouteValueDictionary
                // accepts.
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetViewComponentArguments, null);
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetZone, widgetZone);
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetAttributenorveRiaCategoryId, categoryId);
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetAttributenorveRiaControllerName, controllerActionName);
                widgetInProductDetailDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetAttributenorveRiaManufaturerId, manufacturerId);
                routeValues = widgetInProductDetailDisplayRouteValues;
            }
            else
            {
                // Both branches name the same action and controller; only the route values differ.
                actionName = NopWidgetActions.RenderWidget;
                controllerName = "NopAjaxFilters";
                RouteValueDictionary widgetDisplayRouteValues = new RouteValueDictionary();
                widgetDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetName, NopWidget.AjaxFilters);
                widgetDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetViewComponentArguments, null);
                widgetDisplayRouteValues.Add(NopWidgetControllerParameters.WidgetZone, widgetZone);
                routeValues = widgetDisplayRouteValues;
            }
        }

        protected override void InstallAdditionalSettings()
        {
            // The system name is added only when absent, so reinstalling does not list it twice,
            // and the settings are saved only when the list has changed.
            if (!this.widgetSettings.ActiveWidgetSystemNames.Contains(PluginNames.PluginSystemName))
            {
                this.widgetSettings.ActiveWidgetSystemNames.Add(PluginNames.PluginSystemName);
                this.settingService.SaveSetting(this.widgetSettings);
            }
        }

        protected override void UninstallAdditionalSettings()
        {
            // Only WidgetZone is cleared before saving, so the other plugin settings are saved
            // with their current values.
            this.nopAjaxFilterSettings.WidgetZone = string.Empty;
            this.settingService.SaveSetting(this.nopAjaxFilterSettings);
        }

        #endregion

        #region Properties

        /// <summary>
        /// This single menu entry uses the plugin's display name as its sub-menu name and points at
        /// the relative path AjaxFilters/FilterSettings. Being static, it exists before any
        /// instance and can be handed to the base constructor.
        /// </summary>
        private static readonly List<MenuItemnorveRia> PluginMenuItems =
            new List<MenuItemnorveRia>() 
            { 
                new MenuItemnorveRia()
                { 
                     SubMenuName = PluginNames.PluginName,
                     SubMenuRelativePath = "AjaxFilters/FilterSettings"
                }
            };

        #endregion
    }
}
