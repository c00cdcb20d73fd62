/*
 * Sets up this plugin's model mapping and registers its services with Autofac, on top of a base
 * registrar built with an empty string. The settings model is mapped to its settings type.
 * Localized configuration and settings services, the install helper and the page builder are then
 * registered against their interfaces.
 */
using Autofac;
using Autofac.Core;
using Autofac.Integration.Mvc;
using Nop.Core.Data;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Framework.Model;
using ObneRia.Nop.Core;
using ObneRia.Nop.Services.Configuration;
using Nop.Core;
using System.Data.Entity;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Services.Helpers;

namespace ObneRia.Nop.Plugins.Core
{
    public class DependencyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependencyRegistrar()
            : base(string.Empty)
        {
        }

        protected override void CreateModelMappings()
        {
            // Maps the integration settings model to the theme plugin settings type.
            base.CreateMvcModelMap<PluginsIntegrationSettingsModel, ThemePluginsIntegrationSettings>();
        }

        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // Register the localized configuration provider
            builder.RegisterGeneric(typeof(LocalizedConfigurationProvider<>)).As(typeof(ILocalizedConfigurationProvider<>));

            // Per-request lifetime gives each HTTP request one shared instance.
            builder.RegisterType<LocalizedSettingService>().As<ILocalizedSettingService>().InstancePerHttpRequest();

            builder.RegisterType<InstallHelper>().As<IInstallHelper>().InstancePerHttpRequest();

            // The page builder is also per request, so the widget filter resolves the same
            // instance that other components use in that request.
            builder.RegisterType<PageBuildernorveRia>().As<IPageBuildernorveRia>().InstancePerHttpRequest();
        }

        public override int Order
        {
            get
            {
                return -10;
            }
        }
    }
}
