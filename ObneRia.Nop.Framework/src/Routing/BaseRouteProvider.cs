/*
 * Base route provider for plugins. RegisterRoutes can first run upgrade steps when the plugin is
 * installed, then calls overridable hooks in a fixed order: action filters, duplicate controllers,
 * named routes. The async steps are waited on with Result and Wait, so registration blocks until
 * they finish. Every hook does nothing unless a subclass overrides it; the language pattern helper
 * returns an empty string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Services.Plugins;
using Nop.Web.Framework.Mvc.Routing;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.ViewLocations;

namespace ObneRia.Nop.Framework.Routing
{
    /// <summary>
    /// Registers a plugin's action filters, duplicate controllers and named routes; when the plugin
    /// is installed and the upgrade checks are asked for, runs them first.
    /// </summary>
    public abstract class BaseRouteProvider : IRouteProvider
    {
        /// <summary>
        /// When false, RegisterRoutes skips both the install check and the upgrade steps.
        /// </summary>
        private readonly bool _runUpgradeChecks;

        protected BaseRouteProvider(bool runUpgradeChecks)
        {
            _runUpgradeChecks = runUpgradeChecks;
        }

        protected abstract string PluginSystemName { get; }

        public virtual int Priority => 0;

        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            var services = endpointRouteBuilder.ServiceProvider;

            // The && skips the plugin lookup when the checks are off. Compatibility checks run
            // before missing resources are added.
            if (_runUpgradeChecks && IsPluginInstalledAsync().Result)
            {
                CheckBackwardCompatibilityAsync().Wait();
                InstallMissingResourcesAsync().Wait();
            }

            // Subclasses add their filter providers to the shared list that
            // GlobalActionFiltersProvider holds.
            RegisterPluginActionFilters(services.GetRequiredService<GlobalActionFiltersProvider>().Providers);
            RegisterDuplicateControllers(services.GetRequiredService<IViewLocationsManager>());
            RegisterRoutesAccessibleByNameAsync(endpointRouteBuilder).Wait();
        }

        private async Task<bool> IsPluginInstalledAsync()
        {
            // InstalledOnly returns null for a plugin that is not installed.
            return await EngineContext.Current.Resolve<IPluginService>()
                .GetPluginDescriptorBySystemNameAsync<IPlugin>(PluginSystemName, LoadPluginsMode.InstalledOnly) != null;
        }

        protected virtual Task CheckBackwardCompatibilityAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the plugin's resources that are not in the database yet.
        /// </summary>
        protected virtual async Task InstallMissingResourcesAsync()
        {
            // Only resources a language lacks are inserted, so running this at every start adds
            // just new names.
            await EngineContext.Current.Resolve<IInstallHelper>().InstallLocaleResourcesAsync(PluginSystemName, "Resources");
        }

        protected virtual void RegisterPluginActionFilters(IList<IFilterProvider> providers)
        {
        }

        protected virtual void RegisterDuplicateControllers(IViewLocationsManager viewLocationsManager)
        {
        }

        protected virtual Task RegisterRoutesAccessibleByNameAsync(IEndpointRouteBuilder routeBuilder)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The language part of a route; the store's URLs carry none.
        /// </summary>
        protected virtual Task<string> GetRouteLanguagePatternAsync(IEndpointRouteBuilder routeBuilder)
        {
            // With an empty pattern, routes built from it carry no language segment.
            return Task.FromResult(string.Empty);
        }
    }
}
