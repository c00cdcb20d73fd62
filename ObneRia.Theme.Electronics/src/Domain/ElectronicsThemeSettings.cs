/*
 * Holds the theme's two boolean options as an ISettings object. The setting service loads and
 * saves it, and the admin controller maps it to and from its view model.
 */
namespace ObneRia.Theme.Electronics.Domain
{
    using global::Nop.Core.Configuration;

    public class ElectronicsThemeSettings : ISettings
    {
        #region Constructors

        public ElectronicsThemeSettings()
	    {
	    }

        #endregion

        #region Properties

        public bool DefaultCategoryNavigationEnabled 
        { 
            get; 
            set; 
        }

        public bool RemoveCopyright
        {
            get;
            set;
        }

        #endregion   
    }
}
