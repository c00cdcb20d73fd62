/*
 * Configures routing for the Electronics theme through the shared base route provider. The theme
 * is not integrated with the AJAX cart, uses Partials.TopMenu as its top menu and has no sidebar
 * on the shopping cart page. The plugin-integration check supplies a factory that wraps base
 * settings in the theme's own settings type.
 */
namespace ObneRia.Theme.Electronics
{
    using System.Web.Mvc;
    using System.Web.Routing;
    using global::Nop.Web.Framework.Localization;
    using ObneRia.Nop.Framework.Constants;
    using ObneRia.Nop.Framework.Domain;
    using ObneRia.Nop.Framework.Routing;
    using ObneRia.Theme.Electronics.Domain;

    public class RouteProvider : BaseRouteProvider
    {
        #region Constructors

        public RouteProvider()
            : base(themeIntegratedWithAjaxCart: false,
                   themeTopMenuPartial: Partials.TopMenu,
                   themeHasSideBarOnShoppingCart: false)
        {
        }

        #endregion

        #region Properties

        protected override string PluginSystemName
        {
            get
            {
                // The same string that ElectronicsPlugin passes to its base constructor.
                return "Electronics";
            }
        }

        #endregion

        #region Methods

        protected override void CheckThemePluginIntegrationSettings()
        {
            // The factory turns each base ThemePluginsIntegrationSettings into an
            // ElectronicsThemePluginsIntegrationSettings through its copy constructor.
            this.CheckThemePluginIntegrationSettingsByPluginName<ElectronicsThemePluginsIntegrationSettings>(
                (settings) =>
                {
                    return new ElectronicsThemePluginsIntegrationSettings(settings);
                });
        }

        #endregion
    }
}
