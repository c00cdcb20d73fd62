// Stand-in for the older host's web application: the admin area's home page, menu (the installed
// plugins' menu items), plugin list with install and uninstall (each followed by the host's
// restart), the widgets page with each widget's configuration, and the store's name and theme (the
// folders of ~/Themes).
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core;
using Nop.Core.Domain;
using Nop.Core.Plugins;
using Nop.Services.Configuration;
using Nop.Services.Cms;
using Nop.Web.Framework.Menu;

namespace Nop.Admin.Controllers
{
    public class HomeController : BaseNopController
    {
        private readonly IPluginFinder _pluginFinder;

        public HomeController(IPluginFinder pluginFinder)
        {
            _pluginFinder = pluginFinder;
        }

        public ActionResult Index()
        {
            return View();
        }

        [ChildActionOnly]
        public ActionResult Menu()
        {
            // The menu here holds only the plugins' items under a bare root, where the host also
            // loads its own entries from the admin site map file.
            var root = new SiteMapNode { SystemName = "Home", Title = "Admin" };
            foreach (var plugin in _pluginFinder.GetPlugins<IAdminMenuPlugin>())
            {
                var node = plugin.BuildMenuItem();
                if (node != null)
                    root.ChildNodes.Add(node);
            }
            return PartialView(root);
        }
    }

    public class PluginController : BaseNopController
    {
        private readonly IPluginFinder _pluginFinder;

        public PluginController(IPluginFinder pluginFinder)
        {
            _pluginFinder = pluginFinder;
        }

        public ActionResult List()
        {
            return View(_pluginFinder.GetPluginDescriptors(false).ToList());
        }

        [HttpPost]
        public ActionResult Install(string systemName)
        {
            var descriptor = _pluginFinder.GetPluginDescriptorBySystemName(systemName, false);
            if (descriptor == null)
                return HttpNotFound();
            if (!descriptor.Installed)
            {
                descriptor.Instance().Install();
                SuccessNotification("The plugin " + descriptor.FriendlyName + " has been installed.");
                // The host restarts its whole application domain at this point, while this stub's
                // restart reruns only part of the start in the same process.
                NopLegacy.Web.MvcApplication.Restart();
            }
            return RedirectToAction("List");
        }

        [HttpPost]
        public ActionResult Uninstall(string systemName)
        {
            var descriptor = _pluginFinder.GetPluginDescriptorBySystemName(systemName, false);
            if (descriptor == null)
                return HttpNotFound();
            if (descriptor.Installed)
            {
                descriptor.Instance().Uninstall();
                SuccessNotification("The plugin " + descriptor.FriendlyName + " has been uninstalled.");
                NopLegacy.Web.MvcApplication.Restart();
            }
            return RedirectToAction("List");
        }
    }

    public class WidgetConfigurationModel
    {
        public PluginDescriptor Descriptor { get; set; }
        public bool IsActive { get; set; }
        public string ConfigurationActionName { get; set; }
        public string ConfigurationControllerName { get; set; }
        public RouteValueDictionary ConfigurationRouteValues { get; set; }
    }

    public class WidgetController : BaseNopController
    {
        private readonly IWidgetService _widgetService;

        public WidgetController(IWidgetService widgetService)
        {
            _widgetService = widgetService;
        }

        private WidgetConfigurationModel Prepare(IWidgetPlugin widget)
        {
            string actionName, controllerName;
            RouteValueDictionary routeValues;
            widget.GetConfigurationRoute(out actionName, out controllerName, out routeValues);
            return new WidgetConfigurationModel
            {
                Descriptor = widget.PluginDescriptor,
                IsActive = _widgetService.LoadActiveWidgets().Any(w => w.PluginDescriptor.SystemName == widget.PluginDescriptor.SystemName),
                ConfigurationActionName = actionName,
                ConfigurationControllerName = controllerName,
                ConfigurationRouteValues = routeValues ?? new RouteValueDictionary()
            };
        }

        public ActionResult List()
        {
            return View(_widgetService.LoadAllWidgets().Select(Prepare).ToList());
        }

        /// <summary>
        /// The widget's configuration page (its configuration action) inside the widgets page.
        /// </summary>
        public ActionResult ConfigureWidget(string systemName)
        {
            var widget = _widgetService.LoadWidgetBySystemName(systemName);
            if (widget == null)
                return RedirectToAction("List");
            return View(Prepare(widget));
        }
    }

    public class SettingController : BaseNopController
    {
        private readonly ISettingService _settingService;
        private readonly StoreInformationSettings _storeInformationSettings;

        public SettingController(ISettingService settingService, StoreInformationSettings storeInformationSettings)
        {
            _settingService = settingService;
            _storeInformationSettings = storeInformationSettings;
        }

        /// <summary>
        /// The store's name and theme: "DefaultClean" (the host's own views) or a theme of ~/Themes.
        /// </summary>
        public ActionResult GeneralCommon()
        {
            // Themes here are a fixed "DefaultClean" plus the folder names of ~/Themes, where the
            // host lists the themes its theme provider reads from their configuration files.
            var folder = CommonHelper.MapPath("~/Themes");
            ViewBag.Themes = new[] { "DefaultClean" }
                .Concat(Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName) : new string[0]).ToList();
            return View(_storeInformationSettings);
        }

        [HttpPost]
        public ActionResult GeneralCommon(StoreInformationSettings model)
        {
            _settingService.SaveSetting(model);
            SuccessNotification("The configuration has been updated.");
            return RedirectToAction("GeneralCommon");
        }
    }
}
