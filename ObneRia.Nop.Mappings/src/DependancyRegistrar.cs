/*
 * Registers the plugin's services with the container and the admin model-to-entity map, through
 * two overrides of the base registrar.
 */
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Mappings.Areas.Admin.Models;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Services;

namespace ObneRia.Nop.Mappings
{
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependancyRegistrar() : base()
        {
        }

        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // Scoped, so each request scope gets one instance of each service.
            // MappingsInstallerService takes the two mapping services registered here through its
            // constructor.
            services.AddScoped<IEntityMappingService, EntityMappingService>();
            services.AddScoped<IEntityWidgetMappingService, EntityWidgetMappingService>();
            services.AddScoped<IMappingInstallerService, MappingsInstallerService>();
        }

        protected override void CreateModelMappings()
        {
            this.CreateMvcModelMap<EntityMappingModel, EntityMapping>();
        }
    }
}
