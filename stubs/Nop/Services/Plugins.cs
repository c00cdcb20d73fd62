// Stand-in for the host platform: the plugin contracts and their descriptor.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nop.Services.Plugins
{
    public class PluginDescriptor
    {
        public string SystemName { get; set; }
        public string FriendlyName { get; set; }
        public string Group { get; set; }
        public string Version { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public bool Installed { get; set; }
        public IList<string> SupportedVersions { get; set; } = new List<string>();
        public Type PluginType { get; set; }
        public string OriginalAssemblyFile { get; set; }
        /// <summary>System names of the plugins this one needs installed first (plugin.json "DependsOn").</summary>
        public IList<string> DependsOn { get; set; } = new List<string>();
    }

    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        string GetConfigurationPageUrl();
        Task InstallAsync();
        Task UninstallAsync();
        Task UpdateAsync(string currentVersion, string targetVersion);
        Task PreparePluginToUninstallAsync();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }
        public virtual string GetConfigurationPageUrl() => null;
        public virtual Task InstallAsync() => Task.CompletedTask;
        public virtual Task UninstallAsync() => Task.CompletedTask;
        public virtual Task UpdateAsync(string currentVersion, string targetVersion) => Task.CompletedTask;
        public virtual Task PreparePluginToUninstallAsync() => Task.CompletedTask;
    }
}

namespace Nop.Services.Cms
{
    using Nop.Services.Plugins;

    public interface IWidgetPlugin : IPlugin
    {
        bool HideInWidgetList { get; }
        Task<IList<string>> GetWidgetZonesAsync();
        Type GetWidgetViewComponent(string widgetZone);
    }
}
