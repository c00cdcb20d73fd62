/*
 * Wraps AutoMapper's static Mapper for the theme settings. ToModel turns the entity into its view
 * model. One ToEntity builds a new entity from a model, and the other copies model values onto an
 * existing entity and returns it. Each call needs the matching map to be configured already, or
 * AutoMapper throws.
 */
namespace ObneRia.Theme.Electronics.Mappings
{
    using AutoMapper;
    using ObneRia.Theme.Electronics.Domain;
    using ObneRia.Theme.Electronics.Models.Admin;

    public static class MappingExtensions
    {
        public static ElectronicsThemeSettingsModel ToModel(this ElectronicsThemeSettings entity)
        {
            return Mapper.Map<ElectronicsThemeSettings, ElectronicsThemeSettingsModel>(entity);
        }

        public static ElectronicsThemeSettings ToEntity(this ElectronicsThemeSettingsModel model)
        {
            return Mapper.Map<ElectronicsThemeSettingsModel, ElectronicsThemeSettings>(model);
        }

        /// <summary>
        /// The admin POST uses this overload, so the saved object is the existing settings instance
        /// with the mapped members overwritten.
        /// </summary>
        public static ElectronicsThemeSettings ToEntity(this ElectronicsThemeSettingsModel model, ElectronicsThemeSettings destination)
        {
            return Mapper.Map(model, destination);
        }
    }
}
