/*
 * Supplies routing for the plugin's controllers through BaseRouteProvider, identifying the plugin
 * by the same system name the widget plugin uses.
 */
using ObneRia.Nop.Framework.Routing;

namespace ObneRia.Nop.Plugins.JCarousel
{
    public class RouteProider : BaseRouteProvider
    {
        public RouteProider()
            : base(false, "ObneRia.Nop.Plugins.JCarousel.Controllers", true)
        {
        }

        #region Properties

        protected override string PluginSystemName
        {
            get
            {
                return "ObneRia.Nop.Plugins.JCarousel";
            }
        }

        #endregion
    }
}
