/*
 * String constants for the plugin's readable name, system name, folder name and controller
 * namespace; the system and folder names are identical.
 */
namespace ObneRia.Nop.Plugins.SmartSEO.MVC
{
    public class PluginNames
    {
        public const string PluginName = "Nop Smart SEO";
        public const string PluginSystemName = "ObneRia.Nop.Plugins.SmartSEO";
        public const string PluginFolderName = "ObneRia.Nop.Plugins.SmartSEO";
        public const string ControllerNamespace = "ObneRia.Nop.Plugins.SmartSEO.Controllers";
    }
}
