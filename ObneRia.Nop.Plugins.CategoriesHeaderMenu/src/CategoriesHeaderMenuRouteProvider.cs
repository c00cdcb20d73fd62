/*
 * Registers the plugin's routes through the shared base provider, passing its area name and the
 * plugin's system name.
 */
using ObneRia.Nop.Framework.Routing;
using System.Web.Mvc;

internal sealed class CategoriesHeaderMenuRouteProvider : BaseRouteProvider
{
    public CategoriesHeaderMenuRouteProvider()
        : base(false, "ObneRia.CategoriesHeaderMenu", true)
    {

    }

    protected override string PluginSystemName
    {
        get
        {
            return "ObneRia.Nop.Plugins.CategoriesHeaderMenu";
        }
    }
}
