/*
 * Wires the plugin into the Autofac container by registering its object context, the template
 * service and the template repository, and by creating the AutoMapper maps that MappingExtensions
 * depends on.
 */
using System.Data.Entity;
using Autofac;
using Autofac.Integration.Mvc;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.SmartSEO.Database;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.Models;
using ObneRia.Nop.Plugins.SmartSEO.Services;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    public class DependancyRegister : BaseDependancyRegistrarnorveRia
    {
        public DependancyRegister()
            : base("nop_object_context_smart_seo")
        {
        }

        protected override void RegisterPluginObjectContext(ContainerBuilder builder)
        {
            var containerBuilder = builder;

            // The factory builds a new context from the connection string it is given.
            base.RegisterPluginObjectContext<NopSmartSEOObjectContext>
                (containerBuilder,
                connectionString => new NopSmartSEOObjectContext(connectionString));
        }

        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // One service instance is created per HTTP request and shared by everything that
            // resolves it during that request.
            builder.RegisterType<SEOTemplateService>().As<ISEOTemplateService>().InstancePerHttpRequest();
        }

        protected override void CreateModelMappings()
        {
            // Without these two maps, the ToModel and ToEntity calls in MappingExtensions fail at
            // run time with an AutoMapper mapping error.
            base.CreateMvcModelMap<SEOTemplate, SEOTemplateModel>();
            base.CreateMvcModelMap<SmartSEOSettings, SmartSEOSettingsModel>();
        }

        protected override void RegisterPluginRepositories(ContainerBuilder builder)
        {
            base.RegisterPluginRepository<SEOTemplate>(builder);
        }
    }
}
