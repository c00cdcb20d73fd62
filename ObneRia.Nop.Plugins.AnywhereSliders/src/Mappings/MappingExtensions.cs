/*
 * Converts between the plugin's settings and slide entities and their admin models through
 * AutoMapper's static Mapper, so the map for each pair must be configured before any of these
 * methods runs. ToModel builds a new model from an entity. ToEntity copies a model's values onto
 * an entity the caller already holds, so an entity loaded from its repository keeps its Id and can
 * then go to an update or save call.
 */
using AutoMapper;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings
{
    /// <summary>
    /// Models and entities through the maps the registrar makes.
    /// </summary>
    public static class MappingExtensions
    {
        public static CarouselSettingsModel ToModel(this CarouselSettings entity)
        {
            return Mapper.Map<CarouselSettings, CarouselSettingsModel>(entity);
        }

        /// <summary>
        /// Mapper.Map(source, destination) writes into destination rather than creating a new
        /// object, so the returned entity is the same instance that was passed in.
        /// </summary>
        public static CarouselSettings ToEntity(this CarouselSettingsModel model, CarouselSettings destination)
        {
            return Mapper.Map(model, destination);
        }

        public static Carousel3DSettingsModel ToModel(this Carousel3DSettings entity)
        {
            return Mapper.Map<Carousel3DSettings, Carousel3DSettingsModel>(entity);
        }

        public static Carousel3DSettings ToEntity(this Carousel3DSettingsModel model, Carousel3DSettings destination)
        {
            return Mapper.Map(model, destination);
        }

        public static NivoSettingsModel ToModel(this NivoSettings entity)
        {
            return Mapper.Map<NivoSettings, NivoSettingsModel>(entity);
        }

        public static NivoSettings ToEntity(this NivoSettingsModel model, NivoSettings destination)
        {
            return Mapper.Map(model, destination);
        }

        public static SliderImageModel ToModel(this SliderImage entity)
        {
            return Mapper.Map<SliderImage, SliderImageModel>(entity);
        }

        public static SliderImage ToEntity(this SliderImageModel model, SliderImage destination)
        {
            return Mapper.Map(model, destination);
        }
    }
}
