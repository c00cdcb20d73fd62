/*
 * Holds the two theme switches edited on the admin settings form. Each label comes from a
 * localized resource key.
 */
namespace ObneRia.Theme.Electronics.Models.Admin
{
    using global::Nop.Web.Framework;
    using global::Nop.Web.Framework.Mvc;
    
    /// <summary>
    /// Admin form model; property names must match ElectronicsThemeSettings for AutoMapper to copy
    /// them.
    /// </summary>
    public class ElectronicsThemeSettingsModel : BaseNopEntityModel
    {
        #region Constructors

        /// <summary>
        /// The parameterless constructor lets MVC model binding create the instance when the form
        /// is posted.
        /// </summary>
        public ElectronicsThemeSettingsModel()
        {
        }

        #endregion

        #region Properties

        [NopResourceDisplayName("ObneRia.Themes.Electronics.Admin.Settings.ThemeSettings.DefaultCategoryNavigationEnabled")]
        public bool DefaultCategoryNavigationEnabled 
        { 
            get; 
            set; 
        }

        [NopResourceDisplayName("ObneRia.Themes.Electronics.Admin.Settings.ThemeSettings.RemoveCopyright")]
        public bool RemoveCopyright
        {
            get;
            set;
        }

        #endregion
    }
}
