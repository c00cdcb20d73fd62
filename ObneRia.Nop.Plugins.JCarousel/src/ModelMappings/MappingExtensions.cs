using System.Linq.Expressions;
using AutoMapper;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Models;

namespace ObneRia.Nop.Plugins.JCarousel.ModelMappings
{
    /// <summary>
    /// Mapping Extensions
    /// </summary>
    public static class MappingExtensions
    {
        /// <summary>
        /// Maps a <see cref="Carousel"/> into a <see cref="JCarouselSettingsModel"/>
        /// </summary>
        /// <param name="entity">The entity to map from.</param>
        /// <returns>The mapped Model.</returns>
        public static JCarouselSettingsModel ToModel(this Carousel entity)
        {
            // Depends on the Carousel to model map that DependancyRegistrar creates.
            return Mapper.Map<Carousel, JCarouselSettingsModel>(entity);
        }

        /// <summary>
        /// Maps a <see cref="JCarouselSettingsModel"/> into a <see cref="Carousel"/>.
        /// </summary>
        /// <param name="model">The model to map from.</param>
        /// <returns>The mapped Carousel Domain.</returns>
        public static Carousel ToEntity(this JCarouselSettingsModel model)
        {
            // Creates a new Carousel, so properties the model lacks keep their defaults rather
            // than any stored values.
            return Mapper.Map<JCarouselSettingsModel, Carousel>(model);
        }

        /// <summary>
        /// Maps a <see cref="JCarouselSettingsModel"/> into a <see cref="Carousel"/>
        /// using an existing existing destination object.
        /// </summary>
        /// <param name="model">The Model to map from.</param>
        /// <param name="destination">The existing destination object used when mapping.</param>
        /// <returns>The mapped Carousel Domain.</returns>
        public static Carousel ToEntity(this JCarouselSettingsModel model, Carousel destination)
        {
            // Copies onto an existing tracked entity, so fields the map does not touch keep their
            // stored values; use this overload when editing.
            return Mapper.Map(model, destination);
        }

        /// <summary>
        /// Maps a <see cref="JCarouselDefaultSettings"/> into a <see cref="JCarouselSettingsModel"/>
        /// </summary>
        /// <param name="entity">The entity to map from.</param>
        /// <returns>The mapped Model.</returns>
        public static JCarouselSettingsModel ToModel(this JCarouselDefaultSettings entity)
        {
            // Fills a new settings model from the default settings, for example when a new
            // carousel is created.
            return Mapper.Map<JCarouselDefaultSettings, JCarouselSettingsModel>(entity);
        }
    }
}
