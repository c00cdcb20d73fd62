/*
 * Plugs the plugin into the framework's registrar base class by declaring its
 * admin-model-to-domain mappings and registering its two services in the dependency container.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure
{
    using Microsoft.Extensions.DependencyInjection;

    using ObneRia.Nop.Framework.DependancyRegistrar;
    using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;
    using ObneRia.Nop.Plugins.JCarousel.Domain;
    using ObneRia.Nop.Plugins.JCarousel.Services;

    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void CreateModelMappings()
        {
            // Each call pairs an admin model with its domain type for the base class's MVC model
            // mapping.
            base.CreateMvcModelMap<JCarouselSettingsModel, ObneRia.Nop.Plugins.JCarousel.Domain.Carousel>();
            base.CreateMvcModelMap<JCarouselGeneralSettingsModel, JCarouselGeneralSettings>();
            base.CreateMvcModelMap<JCarouselEntitySettingsModel, JCarouselEntitySettings>();
        }      

        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // Transient lifetime gives a new instance on each resolution.
            services.AddTransient<IJCarouselService, JCarouselService>();
            services.AddTransient<IItemsMappingService, ItemsMappingService>();
        }
    }
}
