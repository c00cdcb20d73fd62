/*
 * Holds the namespace string of the plugin's controllers as one shared constant.
 */
namespace ObneRia.Nop.AjaxFilters.MVC
{
    public class ControllerNames
    {
        public const string PluginControllerNamespace = "ObneRia.Nop.AjaxFilters.Controllers";
    }
}
