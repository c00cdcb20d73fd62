using System.Linq;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.AspNetCore.Mvc.Razor;
using Nop.Core.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
#region Nop :: ObneRia
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.ViewLocations;
#endregion

namespace ObneRia.Nop.Plugins.Core.Infrastructure
{
    /// <summary>
    /// Represents object for the configuring services and middleware on application startup
    /// </summary>
    public class NopStartup : INopStartup
    {
        /// <summary>
        /// Add and configure any of the middleware
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="configuration">Configuration of the application</param>
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // Configure Razor view engine to look for views in View locations
            services.Configure<RazorViewEngineOptions>(options => options.ViewLocationExpanders.Add(new ThemeablePluginViewLocationExpander()));

            //add action context filter(s)
            var globalActionFiltersProvider = new GlobalActionFiltersProvider();
            // The same provider instance is registered both as an IFilterProvider and under its
            // own type, so code resolving GlobalActionFiltersProvider can add filters that MVC
            // then applies. TryAddEnumerable skips a duplicate registration of the same
            // implementation type.
            services.TryAddEnumerable(ServiceDescriptor.Singleton<IFilterProvider>(globalActionFiltersProvider));
            services.Add(ServiceDescriptor.Singleton(typeof(GlobalActionFiltersProvider), globalActionFiltersProvider));

            // Reads the ApplicationPartManager instance already placed in the collection; this
            // throws if it was not registered as an instance before this startup runs. Only
            // assembly parts whose names start with "ObneRia", ignoring case, are scanned.
            var obneRiaAssemblies = GetServiceFromCollection<ApplicationPartManager>(services).ApplicationParts.OfType<AssemblyPart>()
                .Where(part => part.Name.StartsWith("ObneRia", System.StringComparison.InvariantCultureIgnoreCase))
                .Select(part => part.Assembly);

            // Validators are registered scoped, so they can depend on scoped services.
            services.AddValidatorsFromAssemblies(obneRiaAssemblies, ServiceLifetime.Scoped);
        }

        /// <summary>
        /// Returns the last registered instance, or default when none exists or it was registered
        /// by type or factory.
        /// </summary>
        private T GetServiceFromCollection<T>(IServiceCollection services)
        {
            return (T)services.LastOrDefault(d => d.ServiceType == typeof(T))
                ?.ImplementationInstance;
        }

        /// <summary>
        /// Configure the using of added middleware
        /// </summary>
        /// <param name="application">Builder for configuring an application's request pipeline</param>
        public void Configure(IApplicationBuilder application)
        {
        }

        /// <summary>
        /// Gets order of this startup configuration implementation
        /// </summary>
        public int Order => 2000;
    }
}
