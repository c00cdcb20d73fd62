/*
 * Holds the plugin's system name, folder name and display name as constants; the system name and
 * the folder name share one value.
 */
namespace ObneRia.Nop.AjaxFilters.MVC
{
    public class PluginNames
    {
        public const string PluginSystemName = "ObneRia.Nop.AjaxFilters";
        public const string PluginFolderName = "ObneRia.Nop.AjaxFilters";
        public const string PluginName = "Nop Ajax Filters";
    }
}
