// Stand-in for the older host platform: plugins found from Plugins/*/plugin.json (the plugin class
// is the IPlugin of the assembly the file names), installed and uninstalled in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Nop.Core.Infrastructure;

namespace Nop.Core.Plugins
{
    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        void Install();
        void Uninstall();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        public virtual void Install()
        {
            PluginManager.MarkPluginAsInstalled(PluginDescriptor.SystemName);
        }

        public virtual void Uninstall()
        {
            PluginManager.MarkPluginAsUninstalled(PluginDescriptor.SystemName);
        }
    }

    public class PluginDescriptor
    {
        public string SystemName { get; set; }
        public string FriendlyName { get; set; }
        public string Group { get; set; }
        public string Version { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// The name of the plugin's folder under ~/Plugins.
        /// </summary>
        public string FolderName { get; set; }
        public Type PluginType { get; set; }
        public bool Installed { get; set; }

        public T Instance<T>() where T : class, IPlugin
        {
            var plugin = (T)EngineContext.Current.ContainerManager.ResolveUnregistered(PluginType);
            plugin.PluginDescriptor = this;
            return plugin;
        }

        public IPlugin Instance()
        {
            return Instance<IPlugin>();
        }
    }

    public static class PluginManager
    {
        private static readonly object Lock = new object();
        private static readonly HashSet<string> InstalledSystemNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static List<PluginDescriptor> descriptors = new List<PluginDescriptor>();

        public static IList<PluginDescriptor> ReferencedPlugins
        {
            get { return descriptors; }
        }

        /// <summary>
        /// Reads the descriptors of ~/Plugins/*/plugin.json whose assembly is loaded.
        /// </summary>
        public static void Initialize(ITypeFinder typeFinder)
        {
            var pluginTypes = typeFinder.FindClassesOfType<IPlugin>().ToList();
            var found = new List<PluginDescriptor>();
            var folder = CommonHelper.MapPath("~/Plugins");
            // The platform reads Description.txt files and shadow-copies and loads the plugin
            // assemblies itself. Here nothing is loaded, so a plugin's assembly must already be
            // loaded or sit in the bin folder where the type finder loads it.
            foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "plugin.json", SearchOption.AllDirectories) : new string[0])
            {
                var json = JObject.Parse(File.ReadAllText(file));
                var assemblyName = Path.GetFileNameWithoutExtension((string)json["FileName"] ?? string.Empty);
                var pluginType = pluginTypes.FirstOrDefault(t => t.Assembly.GetName().Name == assemblyName);
                if (pluginType == null)
                    continue;
                var descriptor = json.ToObject<PluginDescriptor>();
                descriptor.FolderName = Path.GetFileName(Path.GetDirectoryName(file));
                descriptor.PluginType = pluginType;
                lock (Lock)
                    descriptor.Installed = InstalledSystemNames.Contains(descriptor.SystemName);
                found.Add(descriptor);
            }
            descriptors = found.OrderBy(d => d.DisplayOrder).ThenBy(d => d.FriendlyName).ToList();
        }

        /// <summary>
        /// Installed names live only in this process and are gone after a restart. The platform
        /// writes them to a file under App_Data, so they survive a restart there.
        /// </summary>
        public static void MarkPluginAsInstalled(string systemName)
        {
            lock (Lock)
                InstalledSystemNames.Add(systemName);
            foreach (var descriptor in descriptors.Where(d => d.SystemName == systemName))
                descriptor.Installed = true;
        }

        public static void MarkPluginAsUninstalled(string systemName)
        {
            lock (Lock)
                InstalledSystemNames.Remove(systemName);
            foreach (var descriptor in descriptors.Where(d => d.SystemName == systemName))
                descriptor.Installed = false;
        }

        /// <summary>
        /// False only for the assembly of a plugin that is not installed.
        /// </summary>
        public static bool IsInstalledOrNoPlugin(Assembly assembly)
        {
            var descriptor = descriptors.FirstOrDefault(d => d.PluginType.Assembly == assembly);
            return descriptor == null || descriptor.Installed;
        }
    }

    public interface IPluginFinder
    {
        IEnumerable<T> GetPlugins<T>(bool installedOnly = true) where T : class, IPlugin;
        IEnumerable<PluginDescriptor> GetPluginDescriptors(bool installedOnly = true);
        PluginDescriptor GetPluginDescriptorBySystemName(string systemName, bool installedOnly = true);
    }

    public class PluginFinder : IPluginFinder
    {
        public IEnumerable<T> GetPlugins<T>(bool installedOnly = true) where T : class, IPlugin
        {
            return GetPluginDescriptors(installedOnly)
                .Where(d => typeof(T).IsAssignableFrom(d.PluginType))
                .Select(d => d.Instance<T>())
                .ToList();
        }

        public IEnumerable<PluginDescriptor> GetPluginDescriptors(bool installedOnly = true)
        {
            return PluginManager.ReferencedPlugins.Where(d => !installedOnly || d.Installed).ToList();
        }

        public PluginDescriptor GetPluginDescriptorBySystemName(string systemName, bool installedOnly = true)
        {
            return GetPluginDescriptors(installedOnly).FirstOrDefault(d => d.SystemName.Equals(systemName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
