/*
 * Converts between the settings entity and its admin form model through AutoMapper's static
 * Mapper, using the map that DependancyRegistrar registers.
 */
using AutoMapper;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Domain;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.ModelMapping
{
    public static class MappingExtensions
    {
        public static CategoriesHeaderMenuSettingsModel ToModel(this CategoriesHeaderMenuSettings entity)
        {
            return Mapper.Map<CategoriesHeaderMenuSettings, CategoriesHeaderMenuSettingsModel>(entity);
        }
        public static CategoriesHeaderMenuSettings ToEntity(this CategoriesHeaderMenuSettingsModel model)
        {
            return Mapper.Map<CategoriesHeaderMenuSettingsModel, CategoriesHeaderMenuSettings>(model);
        }

        /// <summary>
        /// Copies the model's values into the given instance and returns that instance, so the
        /// admin controller keeps working with the object it was injected with.
        /// </summary>
        public static CategoriesHeaderMenuSettings ToEntity(this CategoriesHeaderMenuSettingsModel model, CategoriesHeaderMenuSettings destination)
        {
            return Mapper.Map(model, destination);
        }
    }
}
