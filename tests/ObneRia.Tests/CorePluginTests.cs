/*
 * Checks the ObneRia.Core plugin that JCarousel depends on. The tests cover its tables and
 * resources, its dependency checks with JCarousel, its admin pages for store scope, default
 * settings and resources, the permission list filter, message tokens, the page title setting and
 * the work done at start. All tests share one host and one database, so any test that uninstalls
 * Core or changes a setting puts it back in a finally block. TableSql reads SQLite's schema table
 * to show whether a table exists and what it references.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Xunit;

namespace ObneRia.Tests
{
    [Collection("host")]
    public class CorePluginTests
    {
        private const string JCarousel = "ObneRia.Nop.Plugins.JCarousel";
        private readonly HostFixture _host;

        public CorePluginTests(HostFixture host) => _host = host;

        /// <summary>
        /// Returns the table's CREATE statement from sqlite_master, or null when no table has that
        /// name.
        /// </summary>
        private static string TableSql(string table)
        {
            using var db = DataSettingsManager.CreateDataConnection();
            return db.Query<string>("select sql from sqlite_master where type = 'table' and name = @name", new DataParameter("name", table)).FirstOrDefault();
        }

        /// <summary>
        /// Resource names are compared in lowercase, so the given name is lowercased before the
        /// lookup.
        /// </summary>
        private bool HasResource(string name) =>
            _host.Resolve<IRepository<LocaleStringResource>>().Table.Any(r => r.ResourceName == name.ToLowerInvariant());

        [Fact]
        public void Install_creates_the_shared_tables_and_resources_and_uninstall_removes_them()
        {
            foreach (var table in new[] { "SS_S_Schedule", "SS_MAP_EntityMapping", "SS_MAP_EntityWidgetMapping", "SS_ES_EntitySetting", "SS_C_Condition", "SS_C_CustomerOverride" })
                Assert.NotNull(TableSql(table));
            // The stored CREATE statements carry the foreign keys, so their text shows which table
            // each one references.
            Assert.Contains("REFERENCES \"SS_C_ConditionGroup\"", TableSql("SS_C_ConditionStatement"));
            Assert.Contains("REFERENCES \"SS_C_Condition\"", TableSql("SS_C_ProductOverride"));
            Assert.True(HasResource("ObneRia.Conditions.Admin.Condition.Active"));
            Assert.True(HasResource("ObneRia.Plugins.Admin.ResetDefaultSettings.SuccessMessage"));

            // JCarousel is uninstalled first, because Core refuses to be uninstalled while
            // JCarousel is installed, as the next test shows.
            _host.UninstallPlugin(JCarousel);
            _host.UninstallPlugin("ObneRia.Core");
            try
            {
                // Uninstalling Core drops its tables and deletes its resources.
                Assert.Null(TableSql("SS_C_Condition"));
                Assert.Null(TableSql("SS_MAP_EntityMapping"));
                Assert.False(HasResource("ObneRia.Conditions.Admin.Condition.Active"));
                Assert.Contains("<td class=\"installed\">False</td>", _host.Get("/Admin/Plugin/List"));
            }
            finally
            {
                // Core is reinstalled even if a check fails, because other tests rely on its
                // tables and resources.
                _host.InstallPlugin("ObneRia.Core");
            }
            Assert.NotNull(TableSql("SS_C_Condition"));
        }

        [Fact]
        public void Plugin_list_refuses_to_uninstall_core_under_jcarousel_or_to_install_jcarousel_before_core()
        {
            // With JCarousel installed, the uninstall of Core is refused with an error on the
            // plugin list, and its tables stay in place.
            _host.InstallPlugin(JCarousel);
            _host.UninstallPlugin("ObneRia.Core");
            Assert.Contains("error:The plugin ObneRia Core is needed by ObneRia JCarousel", _host.Get("/Admin/Plugin/List"));
            Assert.NotNull(TableSql("SS_MAP_EntityMapping"));

            _host.UninstallPlugin(JCarousel);
            _host.UninstallPlugin("ObneRia.Core");
            try
            {
                // Installing JCarousel without Core is refused, and JCarousel's table is not
                // created.
                _host.InstallPlugin(JCarousel);
                Assert.Contains("error:The plugin ObneRia JCarousel depends on ObneRia.Core", _host.Get("/Admin/Plugin/List"));
                Assert.Null(TableSql("SS_JC_JCarousel"));
            }
            finally
            {
                _host.InstallPlugin("ObneRia.Core");
            }
        }

        [Fact]
        public void Store_scope_change_with_success_message_sets_the_scope_and_goes_back()
        {
            const string returnUrl = "/Admin/JCarouselAdmin/Settings";
            // The first request answers with a redirect whose Location is followed by hand, and
            // that second step must in turn redirect to returnUrl.
            var hostAction = _host.Client.GetAsync($"/Admin/DefaultSettingsAdmin/ChangeStoreScopeConfigurationWithSuccessMessage?returnUrl={returnUrl}&selectedStoreId={_host.OtherStore.Id}").Result.Headers.Location;
            try
            {
                Assert.Equal(returnUrl, _host.Client.GetAsync(hostAction).Result.Headers.Location?.OriginalString);
                var page = _host.Get(returnUrl);
                // The settings page's form now posts with the other store's scope and shows the
                // success message.
                Assert.Contains($"action=\"{returnUrl}?storeScope={_host.OtherStore.Id}\"", page);
                Assert.Contains("success:The default settings have been restored.", page);
            }
            finally
            {
                // Sets the scope back to all stores (0) so that later tests see the default scope.
                _host.Client.GetAsync("/Admin/Setting/ChangeStoreScopeConfiguration?storeid=0").Wait();
            }
        }

        [Fact]
        public async Task Default_settings_page_lists_the_changed_settings_and_resets_the_chosen_ones_for_a_store()
        {
            var settingService = _host.Resolve<ISettingService>();
            // A store-level value that differs from the default gives the grid one changed setting
            // to list.
            await settingService.SetSettingAsync("obneriacommonsettings.lazyloadimages", true, _host.Store.Id);

            var page = await _host.Post("/Admin/DefaultSettingsAdmin/GetDefaultSettings", ("pluginFolderName", "ObneRia.Core"), ("storeId", _host.Store.Id.ToString())).Content.ReadAsStringAsync();
            var grid = _host.Get($"/Admin/DefaultSettingsAdmin/GetDefaultSettingsRead?pluginFolderName=ObneRia.Core&storeId={_host.Store.Id}");
            var reset = await _host.Post("/Admin/DefaultSettingsAdmin/ResetSettingsByIds", ("selectedSettingsKeys", "obneriacommonsettings.lazyloadimages"),
                ("storeId", _host.Store.Id.ToString()), ("pluginFolderName", "ObneRia.Core"), ("save", "save")).Content.ReadAsStringAsync();

            Assert.Contains("All stores", page);
            // The grid shows the store value true against the default false.
            Assert.Contains("{\"key\":\"obneriacommonsettings.lazyloadimages\",\"currentValue\":\"true\",\"defaultValue\":\"false\"}", grid);
            Assert.Equal("The selected settings have been reset to their defaults.", reset);
            // The default argument true means a missing value would read as true, so this
            // assertion passes only when a false value is found.
            Assert.False(await settingService.GetSettingByKeyAsync<bool>("obneriacommonsettings.lazyloadimages", true, _host.Store.Id));
            // Afterwards no setting of the store differs from its default.
            Assert.Contains("\"total\":0", _host.Get($"/Admin/DefaultSettingsAdmin/GetDefaultSettingsRead?pluginFolderName=ObneRia.Core&storeId={_host.Store.Id}"));

            // Repeats the check for the shared value, this time through the GET action, which
            // redirects to returnUrl afterwards.
            await settingService.SetSettingAsync("obneriacommonsettings.lazyloadimages", true);
            var response = await _host.Client.GetAsync("/Admin/DefaultSettingsAdmin/ResetDefaultSettings?pluginFolderName=ObneRia.Core&returnUrl=/Admin/Plugin/List");
            Assert.Equal("/Admin/Plugin/List", response.Headers.Location?.OriginalString);
            Assert.False(await settingService.GetSettingByKeyAsync<bool>("obneriacommonsettings.lazyloadimages", true));
        }

        [Fact]
        public async Task Resources_grid_reads_against_current_values_updates_and_deletes()
        {
            const string key = "obneria.plugins.admin.resetdefaultsettings.title";
            // Posts the read request and blocks until the JSON body arrives.
            string Read() => _host.Post("/Admin/ManageResourcesAdmin/ManageResourcesRead", ("pluginFolderName", "ObneRia.Core"),
                ("languageId", _host.Language.Id.ToString()), ("includeAdminResources", "true")).Content.ReadAsStringAsync().Result;

            // Before any change, the current value equals the default.
            Assert.Contains($"{{\"key\":\"{key}\",\"currentValue\":\"Settings that differ from their defaults\",\"defaultValue\":\"Settings that differ from their defaults\"}}", Read());

            // The update changes the resource both for the localization service and in the grid.
            _host.Post("/Admin/ManageResourcesAdmin/ManageResourcesUpdate", ("key", key), ("currentValue", "Changed settings"), ("languageId", _host.Language.Id.ToString()));
            Assert.Equal("Changed settings", await _host.Resolve<ILocalizationService>().GetResourceAsync(key, _host.Language.Id));
            Assert.Contains("\"currentValue\":\"Changed settings\"", Read());

            // Deleting removes the resource row, and the grid then shows an empty current value.
            _host.Post("/Admin/ManageResourcesAdmin/ManageResourcesDelete", ("key", key), ("languageId", _host.Language.Id.ToString()));
            Assert.Null(await _host.Resolve<ILocalizationService>().GetLocaleStringResourceByNameAsync(key, _host.Language.Id));
            Assert.Contains($"{{\"key\":\"{key}\",\"currentValue\":\"\"", Read());
        }

        [Fact]
        public async Task Permission_list_hides_the_suites_own_records()
        {
            // Two records are inserted directly: one named after the suite and one ordinary
            // record.
            _host.Insert(new PermissionRecord { Name = "Manage a plugin of the suite", SystemName = "ObneRia.ManagePlugin.Test" });
            _host.Insert(new PermissionRecord { Name = "Manage orders", SystemName = "ManageOrders" });

            var names = (await _host.Resolve<IPermissionService>().GetAllPermissionRecordsAsync()).Select(p => p.SystemName).ToList();

            Assert.Contains("ManageOrders", names);
            // Every record whose system name contains ObneRia is filtered out of the list, while
            // the other records stay.
            Assert.DoesNotContain(names, n => n.Contains("ObneRia"));
        }

        [Fact]
        public async Task Message_tokens_add_the_help_desk_and_price_match_groups()
        {
            var provider = _host.Resolve<IMessageTokenProvider>();

            // Asking for one group returns only that group's tokens, while asking without a filter
            // returns all groups plus the standard tokens.
            var helpDesk = (await provider.GetListOfAllowedTokensAsync(new[] { "Help Desk tokens" })).ToList();
            var all = (await provider.GetListOfAllowedTokensAsync()).ToList();

            Assert.Contains("%HelpDesk.TicketId%", helpDesk);
            Assert.DoesNotContain("%PriceMatch.Id%", helpDesk);
            Assert.Contains("%PriceMatch.Id%", all);
            Assert.Contains("%Store.Name%", all);
            // The groups offered for a template follow its name: price match and help desk
            // templates get their own groups, and an order template gets no help desk group.
            Assert.Contains("Price Match tokens", provider.GetTokenGroups(new MessageTemplate { Name = "PriceMatch.Customer.ApprovedRequestNotification" }));
            Assert.Contains("Help Desk tokens", provider.GetTokenGroups(new MessageTemplate { Name = "HelpDesk.Customer.TicketReplyNotification" }));
            Assert.DoesNotContain("Help Desk tokens", provider.GetTokenGroups(new MessageTemplate { Name = "OrderPlaced.CustomerNotification" }));
        }

        [Fact]
        public async Task Page_title_drops_the_default_title_when_the_setting_is_on()
        {
            // By default the title joins the store's default title to the page title.
            Assert.Contains("<title>Sample store. About us</title>", _host.Get("/t/AboutUs"));

            await _host.Resolve<ISettingService>().SetSettingAsync("smartseosettings.removedefaulttitle", true);
            try
            {
                Assert.Contains("<title>About us</title>", _host.Get("/t/AboutUs"));
            }
            finally
            {
                // Turned off again so that other pages keep the default title.
                await _host.Resolve<ISettingService>().SetSettingAsync("smartseosettings.removedefaulttitle", false);
            }
        }

        [Fact]
        public async Task At_start_the_route_provider_activates_the_widget_and_adds_missing_resources()
        {
            var localizationService = _host.Resolve<ILocalizationService>();
            // A resource is deleted before the restart so that the start has one to add back.
            await localizationService.DeleteLocaleResourceAsync("ObneRia.Conditions.Admin.Condition.Edited");

            _host.Restart();

            // After the restart, Core is an active widget, the deleted resource exists again and
            // the admin shows the suite's navigation.
            Assert.Contains("ObneRia.Core", _host.Resolve<WidgetSettings>().ActiveWidgetSystemNames);
            Assert.True(HasResource("ObneRia.Conditions.Admin.Condition.Edited"));
            Assert.Contains("class=\"obneria-admin-navigation\"", _host.Get("/Admin"));
        }
    }
}
