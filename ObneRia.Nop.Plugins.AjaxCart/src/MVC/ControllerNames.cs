/*
 * Namespace string for the plugin's controllers, equal to the namespace declared in the
 * Controllers files.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.MVC
{
    public class ControllerNames
    {
        public const string Default_Controller_Namespace = "ObneRia.Nop.Plugins.AjaxCart.Controllers";

        public ControllerNames()
        {
        }
    }
}
