/*
 * Name constants for the plugin, in which the system name and the folder name hold the same
 * string.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.MVC
{
    public class PluginNames
    {
        public const string PluginFriendlyName = "Nop Ajax Cart";
        /// <summary>
        /// Read by AutomaticIntegrationNames and AjaxCartPlugin.
        /// </summary>
        public const string PluginSystemName = "ObneRia.Nop.Plugins.AjaxCart";
        public const string PluginFolderName = "ObneRia.Nop.Plugins.AjaxCart";
    }
}
