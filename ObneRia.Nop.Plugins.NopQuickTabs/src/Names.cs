/*
 * Keeps in one place the string names the plugin uses for its admin routes, admin view paths,
 * storefront partial views, controller namespace and plugin identity. It also holds the settings
 * passed to automatic integration. RouteProvider reads the route names, controller namespace and
 * integration info from here, so renaming a value here changes what the routes register and look
 * up.
 */
using ObneRia.Nop.Framework.AutomaticIntegration;

namespace ObneRia.Nop.Plugins.NopQuickTabs
{
    public static class Names
    {
        /// <summary>
        /// Route names must be unique within a RouteCollection, so each one carries the plugin
        /// prefix.
        /// </summary>
        public const string RouteAdminTabsList = "ObneRia.Nop.Plugins.NopQuickTabs.List";
        public const string RouteAdminTabsCreate = "ObneRia.Nop.Plugins.NopQuickTabs.Create";
        public const string RouteAdminTabsEdit = "ObneRia.Nop.Plugins.NopQuickTabs.Edit";
        public const string RouteAdminTabsSetting = "ObneRia.Nop.Plugins.NopQuickTabs.Setting";

        public const string RouteAdminProductTabsList = "ObneRia.Nop.Plugins.NopQuickTabs.ProductTabs.List";

        public const string ViewAdminTabsList = "ObneRia.Nop.Plugins.NopQuickTabs.Views.TabAdmin.List";
        public const string ViewAdminTabsCreate = "ObneRia.Nop.Plugins.NopQuickTabs.Views.TabAdmin.Create";
        public const string ViewAdminTabsEdit = "ObneRia.Nop.Plugins.NopQuickTabs.Views.TabAdmin.Edit";
        public const string ViewAdminTabsSetting = "ObneRia.Nop.Plugins.NopQuickTabs.Views.TabAdmin.Setting";
        public const string ViewAdminTabsCreateOrUpdatePartial = "ObneRia.Nop.Plugins.NopQuickTabs.Views.TabAdmin._CreateOrUpdate";

        public const string ViewAdminProductTabsList = "ObneRia.Nop.Plugins.NopQuickTabs.Views.ProductTabAdmin.List";
        public const string ViewAdminProductTabsAddPopup = "ObneRia.Nop.Plugins.NopQuickTabs.Views.ProductTabAdmin.ProductTabAddPopup";

        public const string ViewAdminTabAddProductPopup = "ObneRia.Nop.Plugins.NopQuickTabs.Views.ProductTabAdmin.TabAddProductPopup";

        /// <summary>
        /// The storefront partial names carry no plugin prefix, unlike the admin view names above.
        /// </summary>
        public const string ViewProductTabsProductTabsPartial = "_ProductTabs";
        public const string ViewProductTabsProductTabPartial = "_ProductTab";
        public const string ViewProductTabsProductSpecificationsPartial = "_ProductSpecifications";
        public const string ViewProductTabsProductReviewsPartial = "_ProductReviews";

        public const string ControllersNamespace = "ObneRia.Nop.Plugins.NopQuickTabs.Controllers";

        public const string PluginFolderName = "ObneRia.Nop.Plugins.NopQuickTabs";
        public const string PluginSystemName = "ObneRia.Nop.Plugins.NopQuickTabs";

        public const string PluginName = "Nop Quick Tabs";

        /// <summary>
        /// These flags go to AutomaticIntegrationHelper.SetIntegrationStatus in RouteProvider. Only
        /// full views are marked for integration, and partial and shared views are left out.
        /// </summary>
        public static AutomaticIntegrationInfo AutomaticIntegrationInfo = new AutomaticIntegrationInfo
        {
            PluginSystemName = Names.PluginSystemName,
            IntegrateView = true,
            IntegratePartialView = false,
            IntegrateSharedView = false
        };
    }
}
