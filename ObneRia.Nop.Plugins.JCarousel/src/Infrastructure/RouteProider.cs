/*
 * Gives the base route provider this plugin's system name and a true constructor flag.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure
{
    using ObneRia.Nop.Framework.Routing;

    public class RouteProider : BaseRouteProvider
    {
        public RouteProider()
            : base(true)
        {
        }

        protected override string PluginSystemName => "ObneRia.Nop.Plugins.JCarousel";
    }
}
