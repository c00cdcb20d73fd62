/*
 * Each override supplies one part of the registration the base class performs. These parts are how
 * to build the context from a connection string, which model types map to which entities, the
 * slider service, and a repository for each of the seven entities.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Integration.Mvc;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.AnywhereSliders.Data;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;
using ObneRia.Nop.Plugins.AnywhereSliders.Services;
using ObneRia.Nop.Plugins.AnywhereSliders.MVC;

namespace ObneRia.Nop.Plugins.AnywhereSliders
{
    /// <summary>
    /// Wires the plugin's context, repositories, services and model mappings into the container
    /// under the plugin's object context name.
    /// </summary>
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependancyRegistrar() : base(PluginNames.AnywhereSlidersContextName)
        {
        }
        protected override void RegisterPluginObjectContext(ContainerBuilder builder)
        {
            // The lambda turns the connection string supplied by the base class into the plugin's
            // own context, which the repositories registered below then rely on.
            base.RegisterPluginObjectContext<AnywhereSlidersObjectContext>(builder, pluginConnectionString => new AnywhereSlidersObjectContext(pluginConnectionString));
        }
        /// <summary>
        /// Pairs each model type with its entity. The three settings pairs cover the settings types
        /// the storefront controller converts with ToModel. The image pair uses the admin
        /// SliderImageModel, not the storefront model of the same name.
        /// </summary>
        protected override void CreateModelMappings()
        {
            // Models
            base.CreateMvcModelMap<Carousel3DSettingsModel, Carousel3DSettings>();
            base.CreateMvcModelMap<CarouselSettingsModel, CarouselSettings>();
            base.CreateMvcModelMap<NivoSettingsModel, NivoSettings>();

            // Admin Models
            base.CreateMvcModelMap<SliderImageModel, SliderImage>();
        }

        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // InstancePerHttpRequest gives each web request one SliderService, shared by
            // everything resolved within that request.
            builder.RegisterType<SliderService>().As<ISliderService>().InstancePerHttpRequest();
        }

        protected override void RegisterPluginRepositories(ContainerBuilder builder)
        {
            base.RegisterPluginRepository<SliderImage>(builder);
            base.RegisterPluginRepository<Slider>(builder);
            base.RegisterPluginRepository<SliderWidget>(builder);
            base.RegisterPluginRepository<Carousel3DSettings>(builder);
            base.RegisterPluginRepository<CarouselSettings>(builder);
            base.RegisterPluginRepository<NivoSettings>(builder);
            base.RegisterPluginRepository<SliderCategory>(builder);
        }
    }
}
