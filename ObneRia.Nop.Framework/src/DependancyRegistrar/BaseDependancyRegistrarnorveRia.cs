using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using ObneRia.Nop.Framework.AutoMapper;

namespace ObneRia.Nop.Framework.DependancyRegistrar
{
    /// <summary>
    /// Creates a plugin's model maps and registers its services.
    /// </summary>
    public abstract class BaseDependancyRegistrarnorveRia : IDependencyRegistrar
    {
        private static IServiceCollection _registeredServices;

        public virtual int Order => 0;

        public void Register(IServiceCollection services, ITypeFinder typeFinder, AppSettings appSettings)
        {
            // The first registrar of a starting host begins the maps anew.
            if (!ReferenceEquals(_registeredServices, services))
            {
                _registeredServices = services;
                AutoMapperConfigurationnorveRia.Reset();
            }

            CreateModelMappings();
            RegisterPluginServices(services);
        }

        protected virtual void CreateModelMappings()
        {
        }

        protected virtual void RegisterPluginServices(IServiceCollection services)
        {
        }

        /// <summary>
        /// Maps the model to the entity and back.
        /// </summary>
        protected void CreateMvcModelMap<TModel, TEntity>()
        {
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression.CreateMap<TModel, TEntity>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression.CreateMap<TEntity, TModel>();
        }
    }
}
