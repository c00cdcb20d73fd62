/*
 * Wires the JCarousel plugin into the Autofac container by way of the shared registrar base, which
 * is built with the object context name. It registers the model mappings, the
 * JCarouselObjectContext, a JCarouselService for each HTTP request, and repositories for Carousel
 * and CarouselWidget.
 */
using Autofac;
using Autofac.Core;
using Autofac.Integration.Mvc;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Models;
using ObneRia.Nop.Plugins.JCarousel.Services;

namespace ObneRia.Nop.Plugins.JCarousel
{
    using ObneRia.Nop.Framework.DependancyRegistrar;
    using ObneRia.Nop.Plugins.JCarousel.Data;

    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependancyRegistrar() : base("norveria_jcarousel_object_context") { }

        protected override void CreateModelMappings()
        {
            // The settings model is mapped to both Carousel and JCarouselDefaultSettings, so the
            // ToModel and ToEntity extensions depend on both maps being created here.
            this.CreateMvcModelMap<JCarouselSettingsModel, Carousel>();
            this.CreateMvcModelMap<JCarouselSettingsModel, JCarouselDefaultSettings>();
        }

        protected override void RegisterPluginObjectContext(ContainerBuilder builder)
        {
            this.RegisterPluginObjectContext<JCarouselObjectContext>(builder, x => new JCarouselObjectContext(x));
        }

        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // InstallPerHttpRequest gives each web request its own service instance, shared by
            // everything resolved within that request.
            builder.RegisterType<JCarouselService>().As<IJCarouselService>().InstancePerHttpRequest();
        }

        protected override void RegisterPluginRepositories(ContainerBuilder builder)
        {
            this.RegisterPluginRepository<Carousel>(builder);
            this.RegisterPluginRepository<CarouselWidget>(builder);
        }
    }
}
