/*
 * Describes the plugin to nopCommerce as an admin-capable widget. The constructor hands the menu
 * entries, resource name, system name, trial flag and store URL to the base class. The overrides
 * supply the configuration URL, the view component for each widget zone and the admin zones.
 * Install activates the widget and builds the search index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;
using Nop.Web.Framework.Infrastructure;

namespace ObneRia.Nop.Plugins.RichBlog
{
    public class RichBlogPlugin : BaseAdminWidgetPluginnorveRia
    {
        private static bool IsTrialVersion => false;

        /// <summary>
        /// Two submenu entries, Settings and category management, each pairing a display resource
        /// name with a path under the admin area.
        /// </summary>
        private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>
        {
            new MenuItemnorveRia()
            {
                SubMenuName = "ObneRia.RichBlog.Admin.Submenus.Settings",
                SubMenuRelativePath = "RichBlogAdmin/Settings"
            },
            new MenuItemnorveRia()
            {
                SubMenuName = "ObneRia.RichBlog.Admin.Submenus.ManageCategories",
                SubMenuRelativePath = "RichBlogCategoryAdmin/ManageRichBlogCategories"
            }
        };

        private readonly ISettingService _settingService;
        private readonly ILuceneIndexHelper _luceneIndexHelper;
        private readonly WidgetSettings _widgetSettings;

        public RichBlogPlugin(
            WidgetSettings widgetSettings,
            ISettingService settingService,
            ILuceneIndexHelper luceneIndexHelper) : base(MenuItems, Plugin.ResourceName, Plugin.SystemName, IsTrialVersion,
            Plugin.UrlInStore)
        {
            _widgetSettings = widgetSettings;
            _settingService = settingService;
            _luceneIndexHelper = luceneIndexHelper;
        }

        public override string GetConfigurationPageUrl()
        {
            return $"{StoreLocation}Admin/RichBlogAdmin/Settings";
        }

        public override string GetWidgetViewComponentName(string widgetZone)
        {
            // Zones in the plugin's admin list get the admin panel component, and every other
            // zone, including an unexpected one, falls back to the public RichBlog component.
            if (Plugin.SupportedAdminWidgetZones.Contains(widgetZone))
            {
                return "RichBlogAdminPanel";
            }

            return "RichBlog";
        }

        protected override IList<string> GetSupportedAdminWidgetZones()
        {
            return Plugin.SupportedAdminWidgetZones;
        }

        protected override async Task InstallAdditionalSettingsAsync()
        {
            // The check keeps the system name from being listed twice and skips the save when
            // nothing changed. The reindex after it runs on every call, whatever the Lucene
            // setting.
            if (!_widgetSettings.ActiveWidgetSystemNames.Contains(Plugin.SystemName))
            {
                _widgetSettings.ActiveWidgetSystemNames.Add(Plugin.SystemName);
                await _settingService.SaveSettingAsync(_widgetSettings);
            }

            await _luceneIndexHelper.ReindexAsync();
        }
    }
}
