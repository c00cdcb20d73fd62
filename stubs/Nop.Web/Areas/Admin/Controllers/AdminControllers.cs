// Stand-in for the host platform: the admin area's home page and plugin list.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Plugins;
using Nop.Web.Framework.Controllers;

namespace Nop.Web.Areas.Admin.Controllers
{
    public class HomeController : BaseAdminController
    {
        public IActionResult Index() => View();
    }

    public class PluginController : BaseAdminController
    {
        private readonly IPluginService _pluginService;

        public PluginController(IPluginService pluginService) => _pluginService = pluginService;

        public async Task<IActionResult> List() => View(await _pluginService.GetPluginsAsync<IPlugin>(LoadPluginsMode.All));

        [HttpPost]
        public async Task<IActionResult> Install(string systemName)
        {
            var descriptor = _pluginService.GetPluginDescriptors().FirstOrDefault(d => d.SystemName == systemName);
            if (descriptor == null)
                return NotFound();
            await _pluginService.InstallPluginAsync(descriptor);
            SuccessNotification($"The plugin {descriptor.FriendlyName} has been installed.");
            return RedirectToAction(nameof(List));
        }

        [HttpPost]
        public async Task<IActionResult> Uninstall(string systemName)
        {
            var descriptor = _pluginService.GetPluginDescriptors().FirstOrDefault(d => d.SystemName == systemName);
            if (descriptor == null)
                return NotFound();
            await _pluginService.UninstallPluginAsync(descriptor);
            SuccessNotification($"The plugin {descriptor.FriendlyName} has been uninstalled.");
            return RedirectToAction(nameof(List));
        }
    }
}
