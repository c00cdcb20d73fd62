// Stand-in for the host platform: plugins found from Plugins/*/plugin.json, installed and
// uninstalled with their migrations; the installed ones are kept in a setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Data.Migrations;
using Nop.Services.Configuration;

namespace Nop.Services.Plugins
{
    /// <summary>
    /// Installed system names are kept here in a setting, and install or uninstall run the
    /// migrations and the plugin's own hooks at once, whereas the platform only records pending
    /// installs and uninstalls and completes them after an application restart.
    /// </summary>
    public enum LoadPluginsMode
    {
        All = 0,
        InstalledOnly = 10,
        NotInstalledOnly = 20
    }

    public interface IPluginService
    {
        IList<PluginDescriptor> GetPluginDescriptors();
        Task<IList<TPlugin>> GetPluginsAsync<TPlugin>(LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly, Customer customer = null, int storeId = 0, string group = null) where TPlugin : class, IPlugin;
        Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly, Customer customer = null, int storeId = 0, string group = null) where TPlugin : class, IPlugin;
        IPlugin GetPluginInstance(PluginDescriptor descriptor);
        Task InstallPluginAsync(PluginDescriptor descriptor);
        Task UninstallPluginAsync(PluginDescriptor descriptor);
    }

    public class PluginService : IPluginService
    {
        public const string InstalledPluginsSettingKey = "pluginsettings.installedpluginsystemnames";
        private static readonly object _lock = new();
        private static List<PluginDescriptor> _descriptors;

        private readonly IServiceProvider _serviceProvider;
        private readonly ISettingService _settingService;
        private readonly INopFileProvider _fileProvider;
        private readonly ITypeFinder _typeFinder;
        private readonly IMigrationManager _migrationManager;

        public PluginService(IServiceProvider serviceProvider, ISettingService settingService, INopFileProvider fileProvider, ITypeFinder typeFinder, IMigrationManager migrationManager)
        {
            _serviceProvider = serviceProvider;
            _settingService = settingService;
            _fileProvider = fileProvider;
            _typeFinder = typeFinder;
            _migrationManager = migrationManager;
        }

        private class PluginJson
        {
            public string Group { get; set; }
            public string FriendlyName { get; set; }
            public string SystemName { get; set; }
            public string Version { get; set; }
            public List<string> SupportedVersions { get; set; }
            public string Author { get; set; }
            public int DisplayOrder { get; set; }
            public string FileName { get; set; }
            public string Description { get; set; }
            public List<string> DependsOn { get; set; }
        }

        public IList<PluginDescriptor> GetPluginDescriptors()
        {
            lock (_lock)
            {
                if (_descriptors != null)
                    return _descriptors;
                _descriptors = new List<PluginDescriptor>();
                foreach (var file in _fileProvider.GetFiles(_fileProvider.MapPath("~/Plugins"), "plugin.json", false))
                {
                    var json = JsonSerializer.Deserialize<PluginJson>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    var assemblyName = Path.GetFileNameWithoutExtension(json.FileName);
                    var pluginType = _typeFinder.FindClassesOfType<IPlugin>()
                        .FirstOrDefault(t => t.Assembly.GetName().Name == assemblyName);
                    if (pluginType == null)
                        continue;
                    _descriptors.Add(new PluginDescriptor
                    {
                        Group = json.Group,
                        FriendlyName = json.FriendlyName,
                        SystemName = json.SystemName,
                        Version = json.Version,
                        SupportedVersions = json.SupportedVersions ?? new List<string>(),
                        Author = json.Author,
                        DisplayOrder = json.DisplayOrder,
                        Description = json.Description,
                        OriginalAssemblyFile = json.FileName,
                        DependsOn = json.DependsOn ?? new List<string>(),
                        PluginType = pluginType
                    });
                }
                _descriptors = _descriptors.OrderBy(d => d.Group).ThenBy(d => d.DisplayOrder).ThenBy(d => d.FriendlyName).ToList();
                return _descriptors;
            }
        }

        private async Task<List<string>> GetInstalledSystemNamesAsync() =>
            await _settingService.GetSettingByKeyAsync(InstalledPluginsSettingKey, new List<string>()) ?? new List<string>();

        private async Task<IList<PluginDescriptor>> GetDescriptorsAsync(LoadPluginsMode loadMode, string group)
        {
            var installed = await GetInstalledSystemNamesAsync();
            var result = new List<PluginDescriptor>();
            foreach (var descriptor in GetPluginDescriptors())
            {
                descriptor.Installed = installed.Contains(descriptor.SystemName);
                if ((loadMode == LoadPluginsMode.InstalledOnly && !descriptor.Installed) ||
                    (loadMode == LoadPluginsMode.NotInstalledOnly && descriptor.Installed) ||
                    (!string.IsNullOrEmpty(group) && !group.Equals(descriptor.Group, StringComparison.InvariantCultureIgnoreCase)))
                    continue;
                result.Add(descriptor);
            }
            return result;
        }

        /// <summary>
        /// The customer and storeId arguments are ignored here, so no plugin is filtered out by
        /// customer role or store limits, unlike the platform.
        /// </summary>
        public async Task<IList<TPlugin>> GetPluginsAsync<TPlugin>(LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly, Customer customer = null, int storeId = 0, string group = null) where TPlugin : class, IPlugin =>
            (await GetDescriptorsAsync(loadMode, group))
                .Where(d => typeof(TPlugin).IsAssignableFrom(d.PluginType))
                .Select(d => (TPlugin)GetPluginInstance(d))
                .ToList();

        /// <summary>
        /// As with the plugin list, customer and storeId are ignored here, so a descriptor limited
        /// to other roles or stores is still found.
        /// </summary>
        public async Task<PluginDescriptor> GetPluginDescriptorBySystemNameAsync<TPlugin>(string systemName, LoadPluginsMode loadMode = LoadPluginsMode.InstalledOnly, Customer customer = null, int storeId = 0, string group = null) where TPlugin : class, IPlugin =>
            (await GetDescriptorsAsync(loadMode, group))
                .FirstOrDefault(d => d.SystemName.Equals(systemName, StringComparison.InvariantCultureIgnoreCase) && typeof(TPlugin).IsAssignableFrom(d.PluginType));

        public IPlugin GetPluginInstance(PluginDescriptor descriptor)
        {
            var plugin = (IPlugin)ActivatorUtilities.CreateInstance(_serviceProvider, descriptor.PluginType);
            plugin.PluginDescriptor = descriptor;
            return plugin;
        }

        /// <summary>Runs the plugin's migrations, then its own install, then marks it installed.</summary>
        public async Task InstallPluginAsync(PluginDescriptor descriptor)
        {
            var installed = await GetInstalledSystemNamesAsync();
            if (installed.Contains(descriptor.SystemName))
                return;
            _migrationManager.ApplyUpMigrations(descriptor.PluginType.Assembly);
            await GetPluginInstance(descriptor).InstallAsync();
            installed.Add(descriptor.SystemName);
            await _settingService.SetSettingAsync(InstalledPluginsSettingKey, installed);
            descriptor.Installed = true;
        }

        /// <summary>Runs the plugin's own uninstall, then rolls back its migrations, then unmarks it.</summary>
        public async Task UninstallPluginAsync(PluginDescriptor descriptor)
        {
            var installed = await GetInstalledSystemNamesAsync();
            if (!installed.Contains(descriptor.SystemName))
                return;
            var plugin = GetPluginInstance(descriptor);
            await plugin.PreparePluginToUninstallAsync();
            await plugin.UninstallAsync();
            _migrationManager.ApplyDownMigrations(descriptor.PluginType.Assembly);
            installed.Remove(descriptor.SystemName);
            await _settingService.SetSettingAsync(InstalledPluginsSettingKey, installed);
            descriptor.Installed = false;
        }
    }
}
