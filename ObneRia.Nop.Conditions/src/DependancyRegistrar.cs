/*
 * Sets up the plugin's object mappings and service registrations by overriding two hooks of the
 * shared registrar base class. CreateModelMappings configures AutoMapper maps between condition
 * entities and admin models, while RegisterPluginServices binds each service interface to its
 * implementation.
 */
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Framework.DependancyRegistrar;

namespace ObneRia.Nop.Conditions
{
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void CreateModelMappings()
        {
            // The two types name these members differently, so Name and Id are mapped by hand to
            // ConditionName and ConditionId, and members with matching names map by convention.
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression.CreateMap<Condition, ConditionModel>()
                .ForMember(dest => dest.ConditionName, cfg => cfg.MapFrom(src => src.Name))
                .ForMember(dest => dest.ConditionId, cfg => cfg.MapFrom(src => src.Id));

            // The reverse map repeats the same two renames so that edited models map back onto
            // Condition.
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression.CreateMap<ConditionModel, Condition>()
                .ForMember(dest => dest.Name, cfg => cfg.MapFrom(src => src.ConditionName))
                .ForMember(dest => dest.Id, cfg => cfg.MapFrom(src => src.ConditionId));

            this.CreateMvcModelMap<ConditionStatementModel, ConditionStatement>();
            this.CreateMvcModelMap<EntityConditionModel, EntityCondition>();
        }

        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // All bindings are transient, so each resolve gets a new instance.
            services.AddTransient<IConditionService, ConditionService>();
            services.AddTransient<IProductPriceService, ProductPriceService>();
            services.AddTransient<IEntityConditionService, EntityConditionService>();
            services.AddTransient<IConditionsInstallerService, ConditionsInstallerService>();

            services.AddTransient<IConditionChecker, ConditionChecker>();
            services.AddTransient<IProductConditionService, ProductConditionService>();
        }
    }
}
