/*
 * Registers this plugin's services, and its own versions of some platform services, with the
 * Microsoft dependency injection container through the RegisterPluginServices override. Interfaces
 * are mapped to the plugin's implementations under three lifetimes: one singleton, two per-request
 * scoped services, and transient for all the rest. The base registrar type and the Order value
 * further down decide where this set falls among other registrars.
 */
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Framework.ViewLocations;
using ObneRia.Nop.Services.Configuration;
using ObneRia.Nop.Plugins.Core.Services;
using Nop.Web.Framework.UI;
using Nop.Services.Security;
using ObneRia.Nop.Services.Helpers;
using ObneRia.Nop.Framework.RollOver;
using ObneRia.Nop.Framework.Managers;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Helpers;
using Nop.Services.Messages;
using ObneRia.Nop.Services.Products;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Core;
using ObneRia.Nop.EntitySettings.Services.EntitySettings;
using ObneRia.Nop.EntitySettings.Services.Install;

namespace ObneRia.Nop.Plugins.Core.Infrastructure
{
    public class DependencyRegistrar : BaseDependancyRegistrarnorveRia
    {
        protected override void RegisterPluginServices(IServiceCollection services)
        {
            // A singleton, so one view locations manager and whatever it holds serves every
            // request for the life of the application.
            services.AddSingleton<IViewLocationsManager, ViewLocationsManager>();
            services.AddTransient<ILocalizedSettingService, LocalizedSettingService>();
            // An open generic mapping: any closed ILocalizedConfigurationProvider<T> resolves to
            // LocalizedConfigurationProvider<T> with the same T.
            services.AddTransient(typeof(ILocalizedConfigurationProvider<>), typeof(LocalizedConfigurationProvider<>));
            services.AddTransient<IInstallHelper, InstallHelper>();
            services.AddTransient<IEntitySettingService, EntitySettingService>();
            services.AddTransient<IEntitySettingsInstallerService, EntitySettingsInstallerService>();
            services.AddTransient<IGenericAttributeHelper, GenericAttributeHelper>();
            services.AddTransient<ICategoryServicenorveRia, CategoryServicenorveRia>();
            services.AddTransient<IManufacturerServicenorveRia, ManufacturerServicenorveRia>();
            services.AddTransient<IVendorServicenorveRia, VendorServicenorveRia>();
            services.AddTransient<IProductsCountServicenorveRia, ProductsCountServicenorveRia>();
            // Scoped, so every service resolved within one request shares the same page builder.
            services.AddScoped<IPageBuildernorveRia, PageBuildernorveRia>();
            services.AddTransient<IAclHelper, AclHelper>();
            // Scoped rather than transient, so one title helper serves each request.
            services.AddScoped<INopHtmlHelper, NopHtmlHelpernorveRia>();
            // A transient replacement for the platform permission service; each resolution builds
            // a new instance.
            services.AddTransient<IPermissionService, PermissionServicenorveRia>();
            services.AddTransient<IStoreHelper, StoreHelper>();
            services.AddTransient<ICustomCssHelper, CustomCssHelper>();
            services.AddTransient<IPresetsHelper, PresetsHelper>();
            services.AddTransient<IAccessControlHelper, AccessControlHelper>();
            services.AddTransient<IThemeService, ThemeService>();
            services.AddTransient<IRollOverService, RollOverService>();
            services.AddTransient<IProductBoxImagesCarouselService, ProductBoxImagesCarouselService>();

            services.AddTransient<IBasenorveRiaPluginManager, BasenorveRiaPluginManager>();

            services.AddTransient<IMessageTokenProvider, ObneRiaMessageTokenProvider>();
            // The interface is written with its full namespace so the name binds to the one in
            // ObneRia.Nop.Services.Products.
            services.AddTransient<ObneRia.Nop.Services.Products.IProductServicenorveRia, ProductServicenorveRia>();
        }

        /// <summary>
        /// Order 4000 places this registrar after lower-ordered ones, so these registrations, such
        /// as IPermissionService and IMessageTokenProvider, come later and win the default
        /// single-service resolution.
        /// </summary>
        public override int Order => 4000;
    }
}
