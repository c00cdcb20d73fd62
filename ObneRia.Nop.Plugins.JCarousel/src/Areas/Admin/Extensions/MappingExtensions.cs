/*
 * Extension methods that convert between the carousel's stored domain types and the admin view
 * models, each passing straight through to a generic MapTo call. The carousel has conversions both
 * ways, and so do the general settings. The per-entity settings only convert to a model.
 */
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Extensions
{
    public static class MappingExtensions
    {
        public static JCarouselEntitySettingsModel ToModel(this JCarouselEntitySettings jCarouselEntitySettings)
        {
            return jCarouselEntitySettings.MapTo<JCarouselEntitySettings, JCarouselEntitySettingsModel>();
        }

        public static JCarouselSettingsModel ToModel(this Carousel entity)
        {
            return entity.MapTo<Carousel, JCarouselSettingsModel>();
        }

        public static Carousel ToEntity(this JCarouselSettingsModel model)
        {
            return model.MapTo<JCarouselSettingsModel, Carousel>();
        }

        /// <summary>
        /// This overload passes an existing Carousel as the mapping target instead of naming a new
        /// one. The result is whatever MapTo returns for that destination.
        /// </summary>
        public static Carousel ToEntity(this JCarouselSettingsModel model, Carousel destination)
        {
            return model.MapTo(destination);
        }

        public static JCarouselGeneralSettings ToEntity(this JCarouselGeneralSettingsModel model)
        {
            return model.MapTo<JCarouselGeneralSettingsModel, JCarouselGeneralSettings>();
        }

        public static JCarouselGeneralSettingsModel ToModel(this JCarouselGeneralSettings entity)
        {
            return entity.MapTo<JCarouselGeneralSettings, JCarouselGeneralSettingsModel>();
        }
    }
}
