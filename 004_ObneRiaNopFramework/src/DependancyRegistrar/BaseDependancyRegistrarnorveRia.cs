using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace ObneRia.Nop.Framework.DependancyRegistrar
{
    /// <summary>
    /// Registers a plugin's services.
    /// </summary>
    public abstract class BaseDependancyRegistrarnorveRia : IDependencyRegistrar
    {
        public virtual int Order => 0;

        public void Register(IServiceCollection services, ITypeFinder typeFinder, AppSettings appSettings)
        {
            RegisterPluginServices(services);
        }

        protected virtual void RegisterPluginServices(IServiceCollection services)
        {
        }
    }
}
