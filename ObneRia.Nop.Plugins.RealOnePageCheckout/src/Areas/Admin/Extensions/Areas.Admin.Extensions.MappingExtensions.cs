/*
 * Converts between the plugin's checkout settings and the admin settings model in both directions,
 * as extension methods that each hand the whole conversion to the generic MapTo call in the
 * framework's AutoMapper namespace.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Extensions
{
    using ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Models;
    using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

    using ObneRiaCore = ObneRia.Nop.Framework.AutoMapper;

    public static class MappingExtensions
    {
        /// <summary>
        /// Builds the admin model from settings; which fields carry over depends on MapTo.
        /// </summary>
        public static RealOnePageCheckoutSettingsModel ToModel(
            this RealOnePageCheckoutSettings realOnePageCheckoutSettings)
        {
            return ObneRiaCore
                .AutoMapperConfigurationnorveRia.MapTo<RealOnePageCheckoutSettings, RealOnePageCheckoutSettingsModel>(
                    realOnePageCheckoutSettings);
        }

        /// <summary>
        /// Turns an edited admin model back into settings, passing the type arguments in the
        /// reverse order from ToModel.
        /// </summary>
        public static RealOnePageCheckoutSettings ToEntity(
            this RealOnePageCheckoutSettingsModel realOnePageCheckoutSettingsModel)
        {
            return ObneRiaCore
                .AutoMapperConfigurationnorveRia.MapTo<RealOnePageCheckoutSettingsModel, RealOnePageCheckoutSettings>(
                    realOnePageCheckoutSettingsModel);
        }
    }
}
