using System.Collections.Generic;

namespace ObneRia.Nop.Framework
{
    public interface IInstallHelper
    {
        /// <summary>
        /// The widget zones listed in the plugin folder's SupportedWidgetZones.xml; none when the
        /// file is missing.
        /// </summary>
        IEnumerable<string> GetSupportedWidgetZones(string pluginFolderName);

        /// <summary>
        /// Adds the resources of ~/Plugins/{folder}/Resources/{set}.{culture}.xml (en-us when a
        /// language has no file of its own) that a language does not have yet.
        /// </summary>
        void InstallLocaleResources(string pluginFolderName, string resourceSetName);

        /// <summary>
        /// Deletes every resource named in the plugin's resource files.
        /// </summary>
        void UninstallLocaleResources(string pluginFolderName);

        /// <summary>
        /// Saves the settings of ~/Plugins/{folder}/Settings.xml; existing values are kept unless
        /// overwritten.
        /// </summary>
        void InstallDefaultPluginSettings(string pluginFolderName, bool overwrite);

        /// <summary>
        /// Deletes the settings named in the plugin's Settings.xml.
        /// </summary>
        void UninstallDefaultPluginSettings(string pluginFolderName);
    }
}
