/*
 * Builds the suite's admin navigation: one empty root site-map node is passed to each installed
 * plugin derived from BaseAdminPluginnorveRia, which adds its own nodes, and the filled tree
 * becomes the model of the shared view.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Plugins;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Menu;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Plugins.Core.Areas.Admin.Components
{
    /// <summary>
    /// Links to the admin pages of the suite's installed plugins.
    /// </summary>
    [ViewComponent(Name = "AdminNavigation")]
    public class AdminNavigationViewComponent : NopViewComponent
    {
        private readonly IPluginService _pluginService;

        public AdminNavigationViewComponent(IPluginService pluginService)
        {
            _pluginService = pluginService;
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
        {
            var rootNode = new SiteMapNode();

            // Plugins add to the same root one after another, in the order the plugin service
            // returns them.
            foreach (var plugin in await _pluginService.GetPluginsAsync<BaseAdminPluginnorveRia>(LoadPluginsMode.InstalledOnly))
            {
                await plugin.ManageSiteMapAsync(rootNode);
            }

            return View("~/Plugins/ObneRia.Core/Areas/Admin/Views/Shared/Components/AdminNavigation/Default.cshtml", rootNode);
        }
    }
}
