using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Framework
{
    public interface IInstallHelper
    {
        /// <summary>
        /// The widget zones listed in the plugin folder's SupportedWidgetZones.xml; none when the
        /// file is missing.
        /// </summary>
        Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginFolderName);

        /// <summary>
        /// The widget zones of the comma-separated setting settingKey for the store (the value for
        /// all stores when the store has none); none when the setting is missing.
        /// </summary>
        Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginSystemName, string settingKey, int storeScope);

        /// <summary>
        /// Adds the resources of ~/Plugins/{plugin}/Resources/{set}.{culture}.xml (en-us when a
        /// language has no file of its own) that a language does not have yet.
        /// </summary>
        Task InstallLocaleResourcesAsync(string pluginSystemName, string resourceSetName);

        /// <summary>
        /// Deletes every resource named in the plugin's resource files.
        /// </summary>
        Task UninstallLocaleResourcesAsync(string pluginSystemName);

        /// <summary>
        /// Saves the settings of ~/Plugins/{folder}/Settings.xml for all stores; existing values are
        /// kept unless overwritten.
        /// </summary>
        Task InstallDefaultPluginSettingsAsync(string pluginFolderName, bool overwrite);

        /// <summary>
        /// Deletes the settings named in the plugin's Settings.xml, for every store.
        /// </summary>
        Task UninstallDefaultPluginSettingsAsync(string pluginFolderName);
    }
}
