// Stand-in for the host platform: the admin area's home page, plugin list and store scope.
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

        /// <summary>
        /// No permission is checked, unlike the host platform's admin controller, which requires
        /// the plugin management permission.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Install(string systemName)
        {
            var descriptor = _pluginService.GetPluginDescriptors().FirstOrDefault(d => d.SystemName == systemName);
            if (descriptor == null)
                return NotFound();
            var installed = (await _pluginService.GetPluginsAsync<IPlugin>()).Select(p => p.PluginDescriptor.SystemName).ToList();
            var missing = descriptor.DependsOn.Where(name => !installed.Contains(name)).ToList();
            if (missing.Count > 0)
                ErrorNotification($"The plugin {descriptor.FriendlyName} depends on {string.Join(", ", missing)}: install that first.");
            else
            {
                await _pluginService.InstallPluginAsync(descriptor);
                SuccessNotification($"The plugin {descriptor.FriendlyName} has been installed.");
            }
            return RedirectToAction(nameof(List));
        }

        [HttpPost]
        public async Task<IActionResult> Uninstall(string systemName)
        {
            var descriptor = _pluginService.GetPluginDescriptors().FirstOrDefault(d => d.SystemName == systemName);
            if (descriptor == null)
                return NotFound();
            var dependents = (await _pluginService.GetPluginsAsync<IPlugin>()).Select(p => p.PluginDescriptor)
                .Where(d => d.DependsOn.Contains(systemName)).Select(d => d.FriendlyName).ToList();
            if (dependents.Count > 0)
                ErrorNotification($"The plugin {descriptor.FriendlyName} is needed by {string.Join(", ", dependents)}: uninstall that first.");
            else
            {
                await _pluginService.UninstallPluginAsync(descriptor);
                SuccessNotification($"The plugin {descriptor.FriendlyName} has been uninstalled.");
            }
            return RedirectToAction(nameof(List));
        }
    }

    public class SettingController : BaseAdminController
    {
        /// <summary>Sets the admin's store scope (read by the store context) and goes back to the return URL.</summary>
        public IActionResult ChangeStoreScopeConfiguration(int storeid, string returnUrl = "")
        {
            // The scope is kept in a cookie, unlike the host platform, which saves it as an
            // attribute of the current customer.
            Response.Cookies.Append(Nop.Web.Framework.WebStoreContext.StoreScopeCookieName, storeid.ToString());
            return Url.IsLocalUrl(returnUrl) ? Redirect(returnUrl) : RedirectToAction(nameof(HomeController.Index), "Home");
        }
    }
}
