/*
 * Registers the plugin's order service and security request manager as transient services, and
 * maps the admin settings model to the settings domain type.
 */
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Services;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure
{
    public class DependencyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // Each resolution gets a new manager, but attempt counts persist in its static
            // dictionary.
            services.AddTransient<IOrderServicenorveRia, OrderServicenorveRia>();
            services.AddTransient<Managers.ISecurityRequestManager, Managers.SecurityRequestManager>();
        }

        protected override void CreateModelMappings()
        {
            this.CreateMvcModelMap<Areas.Admin.Models.RealOnePageCheckoutSettingsModel, Domain.Settings.RealOnePageCheckoutSettings>();
        }
    }
}
