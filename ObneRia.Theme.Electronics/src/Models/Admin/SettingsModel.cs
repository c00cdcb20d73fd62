/*
 * Admin form model that carries the theme settings and the plugin-integration settings together.
 * The admin controller fills both properties on GET and reads both back on POST, so one view and
 * one action edit both.
 */
namespace ObneRia.Theme.Electronics.Models.Admin
{
    using ObneRia.Nop.Framework.Model;
    using global::Nop.Web.Framework.Mvc;
    
    public class SettingsModel : BaseNopEntityModel
    {
        #region Constructors

        public SettingsModel()
        {
        }

        #endregion

        #region Properties

        public ElectronicsThemeSettingsModel ThemeSettings
        {
            get; 
            set; 
        }

        public PluginsIntegrationSettingsModel PluginsIntegrationSettings
        {
            get;
            set;
        }

        #endregion
    }
}
