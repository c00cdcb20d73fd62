/*
 * Theme-specific plugin-integration settings. One constructor copies an existing base settings
 * instance through the base constructor. The other is parameterless.
 */
namespace ObneRia.Theme.Electronics.Domain
{
    using ObneRia.Nop.Framework.Domain;

    public class ElectronicsThemePluginsIntegrationSettings : ThemePluginsIntegrationSettings
    {
        #region Constructor

        public ElectronicsThemePluginsIntegrationSettings(ThemePluginsIntegrationSettings settings)
            : base(settings)
        {
        }

        public ElectronicsThemePluginsIntegrationSettings()
        {

        }

        #endregion
    }
}
