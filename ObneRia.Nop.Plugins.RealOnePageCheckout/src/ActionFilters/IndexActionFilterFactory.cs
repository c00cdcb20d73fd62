namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters
{
    /// <summary>
    /// Sends the host's checkout page to this plugin's checkout page while the plugin's checkout is on.
    /// </summary>
    public class IndexActionFilterFactory : ActionFilterFactory<OnePageCheckoutActionFilterAttribute>
    {
        public IndexActionFilterFactory(string controllerName, string actionName)
            : base(controllerName, actionName)
        {
        }
    }
}
