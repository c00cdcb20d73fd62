/*
 * View model for the admin page that edits plugin integration switches. It carries the same seven
 * flags as ThemePluginsIntegrationSettings, each labelled through a localization resource key, and
 * a PluginsStatus object that records which of those plugins are installed. All members are plain
 * get/set properties with no logic.
 */
using Nop.Web.Framework;

namespace ObneRia.Nop.Framework.Model
{
    public class PluginsIntegrationSettingsModel
    {
        private bool _integrateNopAnywhereSliders;

        private bool _integrateNopCategoriesHeaderMenu;

        private bool _integrateNopAjaxFilters;

        private bool _integrateNopQuickTabs;

        private bool _integrateNopAjaxCart;

        private bool _integrateNopInstantSearch;

        private bool _integrateNopCloudZoom;

        /// <summary>
        /// Holds a reference to a PluginsStatus object; it is null until it is assigned.
        /// </summary>
        private PluginsStatus _pluginsStatus;

        /// <summary>
        /// NopResourceDisplayName takes the field label from the localization resource with this
        /// key rather than from the property name.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.AnywhereSliders")]
        public bool IntegrateNopAnywhereSliders
        {
            get { return this._integrateNopAnywhereSliders; }
            set { this._integrateNopAnywhereSliders = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.CategoriesHeaderMenu")]
        public bool IntegrateNopCategoriesHeaderMenu
        {
            get { return this._integrateNopCategoriesHeaderMenu; }
            set { this._integrateNopCategoriesHeaderMenu = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.AjaxFilters")]
        public bool IntegrateNopAjaxFilters
        {
            get { return this._integrateNopAjaxFilters; }
            set { this._integrateNopAjaxFilters = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.QuickTabs")]
        public bool IntegrateNopQuickTabs
        {
            get { return this._integrateNopQuickTabs; }
            set { this._integrateNopQuickTabs = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.AjaxCart")]
        public bool IntegrateNopAjaxCart
        {
            get { return this._integrateNopAjaxCart; }
            set { this._integrateNopAjaxCart = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.InstantSearch")]
        public bool IntegrateNopInstantSearch
        {
            get { return this._integrateNopInstantSearch; }
            set { this._integrateNopInstantSearch = value; }
        }

        [NopResourceDisplayName("ObneRia.Themes.Admin.Settings.PluginsIntegration.CloudZoom")]
        public bool IntegrateNopCloudZoom
        {
            get { return this._integrateNopCloudZoom; }
            set { this._integrateNopCloudZoom = value; }
        }

        /// <summary>
        /// Gives the view the install state beside each switch; its flag names match the seven
        /// integration flags one for one.
        /// </summary>
        public PluginsStatus PluginsStatus
        {
            get { return this._pluginsStatus; }
            set { this._pluginsStatus = value; }
        }
    }
}
