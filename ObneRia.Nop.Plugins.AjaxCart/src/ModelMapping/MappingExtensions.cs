/*
 * Converts between the stored cart settings and the admin settings model using AutoMapper's static
 * Mapper, so a map for each direction must be configured before either method runs. Each call
 * builds a new object rather than updating an existing one.
 */
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Plugins.AjaxCart.Models;
using AutoMapper;

namespace ObneRia.Nop.Plugins.AjaxCart.ModelMapping
{
    public static class MappingExtensions
    {
        public static NopAjaxCartSettingsModel ToModel(this NopAjaxCartSettings nopAjaxFiltersSettings)
        {
            return Mapper.Map<NopAjaxCartSettings, NopAjaxCartSettingsModel>(nopAjaxFiltersSettings);
        }

        public static NopAjaxCartSettings ToEntity(this NopAjaxCartSettingsModel nopAjaxFiltersSettingsModel)
        {
            return Mapper.Map<NopAjaxCartSettingsModel, NopAjaxCartSettings>(nopAjaxFiltersSettingsModel);
        }
    }
}
