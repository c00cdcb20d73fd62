/*
 * Registers the AJAX filters plugin's pieces with Autofac through two overrides of the base
 * registrar: a model map between the settings form model and the stored settings, and the plugin's
 * catalog services, each bound to the interface that its consumers resolve.
 */
using Autofac;
using Autofac.Integration.Mvc;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.Models;
using ObneRia.Nop.AjaxFilters.Services;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Helpers;

namespace ObneRia.Nop.AjaxFilters
{
    /// <summary>
    /// The settings' form model map, the plugin's catalog services and the older-shape catalog
    /// services of the suite they take.
    /// </summary>
    public class DependencyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependencyRegistrar()
            : base(string.Empty)
        {
        }

        protected override void CreateModelMappings()
        {
            base.CreateMvcModelMap<NopAjaxFiltersSettingsModel, NopAjaxFiltersSettings>();
        }

        protected override void RegisterPluginServices(ContainerBuilder builder)
        {
            // Per-request services give one shared instance to every component resolved in the
            // same HTTP request, so the category service injected into the manufacturer service is
            // the same one that other consumers get within that request.
            builder.RegisterType<CategoryServicenorveRia>().As<ICategoryServicenorveRia>().InstancePerHttpRequest();
            builder.RegisterType<DiscountServicenorveRia>().As<IDiscountServicenorveRia>().InstancePerHttpRequest();
            builder.RegisterType<ManufacturerServicenorveRia>().As<IManufacturerServicenorveRia>().InstancePerHttpRequest();
            builder.RegisterType<ProductAttributeServicenorveRia>().As<IProductAttributeServicenorveRia>().InstancePerHttpRequest();
            builder.RegisterType<SpecificationAttributeServicenorveRia>().As<ISpecificationAttributeServicenorveRia>().InstancePerHttpRequest();
            // These two are per dependency: each resolution makes a new instance, so no state is
            // shared between consumers.
            builder.RegisterType<ProductServicenorveRia>().As<IProductServicenorveRia>().InstancePerDependency();
            builder.RegisterType<FiltersAvailabilityHelper>().As<IFiltersAvailabilityHelper>().InstancePerDependency();
        }
    }
}
