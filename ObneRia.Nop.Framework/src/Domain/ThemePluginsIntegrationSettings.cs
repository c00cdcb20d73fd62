/*
 * Holds seven on/off switches, one for each plugin that the theme can integrate with. It is stored
 * as a nopCommerce settings object through ISettings. Each flag sits in a private field behind a
 * plain get/set property, and a copy constructor clones all seven flags from another instance.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Framework.Domain
{
    /// <summary>
    /// The property names are what identify each setting, so renaming a property changes which
    /// stored value it maps to.
    /// </summary>
    public class ThemePluginsIntegrationSettings : ISettings
    {
        #region Fields

        /// <summary>
        /// Every field starts as false until it is assigned.
        /// </summary>
        private bool _integrateNopAnywhereSliders;

        private bool _integrateNopCategoriesHeaderMenu;

        private bool _integrateNopAjaxFilters;

        private bool _integrateNopQuickTabs;

        private bool _integrateNopAjaxCart;

        private bool _integrateNopInstantSearch;

        private bool _integrateNopCloudZoom;

        #endregion

        #region Constructors

        /// <summary>
        /// Lets generic code create an instance with new(); all flags stay false.
        /// </summary>
        public ThemePluginsIntegrationSettings()
        {
            
        }

        /// <summary>
        /// Copies all seven flags through the properties. The argument must not be null, because
        /// its properties are read directly.
        /// </summary>
        public ThemePluginsIntegrationSettings(ThemePluginsIntegrationSettings integrationSettings)
        {
            this.IntegrateNopAnywhereSliders = integrationSettings.IntegrateNopAnywhereSliders;
            this.IntegrateNopCategoriesHeaderMenu = integrationSettings.IntegrateNopCategoriesHeaderMenu;
            this.IntegrateNopAjaxFilters = integrationSettings.IntegrateNopAjaxFilters;
            this.IntegrateNopQuickTabs = integrationSettings.IntegrateNopQuickTabs;
            this.IntegrateNopAjaxCart = integrationSettings.IntegrateNopAjaxCart;
            this.IntegrateNopInstantSearch = integrationSettings.IntegrateNopInstantSearch;
            this.IntegrateNopCloudZoom = integrationSettings.IntegrateNopCloudZoom;
        }

        #endregion

        #region Properties

        public bool IntegrateNopAnywhereSliders
        {
            get { return this._integrateNopAnywhereSliders; }
            set { this._integrateNopAnywhereSliders = value; }
        }

        public bool IntegrateNopCategoriesHeaderMenu
        {
            get { return this._integrateNopCategoriesHeaderMenu; }
            set { this._integrateNopCategoriesHeaderMenu = value; }
        }

        public bool IntegrateNopAjaxFilters
        {
            get { return this._integrateNopAjaxFilters; }
            set { this._integrateNopAjaxFilters = value; }
        }

        public bool IntegrateNopQuickTabs
        {
            get { return this._integrateNopQuickTabs; }
            set { this._integrateNopQuickTabs = value; }
        }

        public bool IntegrateNopAjaxCart
        {
            get { return this._integrateNopAjaxCart; }
            set { this._integrateNopAjaxCart = value; }
        }

        public bool IntegrateNopInstantSearch
        {
            get { return this._integrateNopInstantSearch; }
            set { this._integrateNopInstantSearch = value; }
        }

        public bool IntegrateNopCloudZoom
        {
            get { return this._integrateNopCloudZoom; }
            set { this._integrateNopCloudZoom = value; }
        }

        #endregion
    }
}
