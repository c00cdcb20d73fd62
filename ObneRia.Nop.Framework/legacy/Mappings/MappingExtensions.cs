using AutoMapper;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Framework.Model;

namespace ObneRia.Nop.Framework.Mappings
{
    /// <summary>
    /// The themes' plugins-integration settings and their admin model (the map is made by the core
    /// plugin's registrar).
    /// </summary>
    public static class MappingExtensions
    {
        public static PluginsIntegrationSettingsModel ToModel(this ThemePluginsIntegrationSettings entity)
        {
            return Mapper.Map<ThemePluginsIntegrationSettings, PluginsIntegrationSettingsModel>(entity);
        }

        /// <summary>
        /// Fills the destination it is given, of whatever theme's settings class, and returns it.
        /// </summary>
        public static ThemePluginsIntegrationSettings ToEntity(this PluginsIntegrationSettingsModel model, ThemePluginsIntegrationSettings destination)
        {
            return (ThemePluginsIntegrationSettings)Mapper.Map(model, destination, typeof(PluginsIntegrationSettingsModel), typeof(ThemePluginsIntegrationSettings));
        }
    }
}
