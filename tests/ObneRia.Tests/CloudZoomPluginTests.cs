/*
 * Checks the CloudZoom plugin against a running host. It covers install and uninstall, admin
 * navigation, the gallery markup on product pages, per-store settings, the model validator and an
 * upgrade migration. Whenever the plugin is missing, the constructor installs it and restarts the
 * host, so every test starts with it installed even after an earlier test removed it.
 * WithSettingsAsync sets settings around a synchronous check and then restores them, because
 * settings persist in the shared host from one test to the next.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using FluentValidation;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Logging;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Plugins;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;
using Xunit;

namespace ObneRia.Tests
{
    [Collection("host")]
    public class CloudZoomPluginTests
    {
        private const string SystemName = "ObneRia.Nop.Plugins.CloudZoom";
        private readonly HostFixture _host;

        public CloudZoomPluginTests(HostFixture host)
        {
            _host = host;
            // Tests in the collection share one host, so a test that removed the plugin would
            // otherwise leave it missing for the next test.
            if (Plugin() == null)
            {
                _host.InstallPlugin(SystemName);
                _host.Restart();
            }
        }

        /// <summary>
        /// Blocks on the async plugin list and returns null when no loaded plugin has this system
        /// name.
        /// </summary>
        private IPlugin Plugin() =>
            _host.Resolve<IPluginService>().GetPluginsAsync<IPlugin>().Result.FirstOrDefault(p => p.PluginDescriptor.SystemName == SystemName);

        /// <summary>
        /// Resolves the setting service anew on every access.
        /// </summary>
        private ISettingService Settings => _host.Resolve<ISettingService>();

        /// <summary>Sets the shared settings for the duration of the check, then puts the old values back.</summary>
        private async Task WithSettingsAsync(System.Action check, params (string Key, string Value)[] settings)
        {
            // The old values are read before anything is written, so the restore writes back
            // exactly what was read for each key.
            var old = settings.Select(s => (s.Key, Settings.GetSettingByKey<string>(s.Key))).ToList();
            foreach (var (key, value) in settings)
                await Settings.SetSettingAsync(key, value);
            try
            {
                // The check runs synchronously, and the finally block restores the settings even
                // when an assertion throws.
                check();
            }
            finally
            {
                foreach (var (key, value) in old)
                    await Settings.SetSettingAsync(key, value);
            }
        }

        [Fact]
        public void Install_activates_the_widget_and_uninstall_removes_its_settings_and_gallery()
        {
            // Install adds the plugin to the active widgets, which makes the product page render
            // the gallery.
            Assert.Contains(SystemName, _host.Resolve<WidgetSettings>().ActiveWidgetSystemNames);
            Assert.Contains("cloudzoom-gallery", _host.Get("/product/1"));

            _host.UninstallPlugin(SystemName);
            try
            {
                Assert.Null(Plugin());
                // Uninstall deletes the plugin's settings, so the lookup finds no row.
                Assert.Null(Settings.GetSettingAsync("cloudzoomsettings.zoomwidth").Result);
                Assert.DoesNotContain("cloudzoom-gallery", _host.Get("/product/1"));
            }
            finally
            {
                // The plugin is reinstalled in finally, so it and its default settings come back
                // whether or not the checks pass; the default zoom width is 400.
                _host.InstallPlugin(SystemName);
            }
            Assert.Equal(400, Settings.GetSettingByKey<int>("cloudzoomsettings.zoomwidth"));
        }

        [Fact]
        public void Configuration_url_and_admin_menu_lead_to_the_settings_page()
        {
            Assert.EndsWith("/Admin/CloudZoomAdmin/Settings", Plugin().GetConfigurationPageUrl());

            var admin = _host.Get("/Admin");

            Assert.Contains("Cloud Zoom", admin);
            Assert.Contains("href=\"/Admin/CloudZoomAdmin/Settings\"", admin);
        }

        [Fact]
        public void Product_page_shows_the_default_picture_and_one_zoom_entry_per_picture()
        {
            var page = _host.Get("/product/1");
            // IndexOf returns -1 when the gallery is absent, and Substring then throws, so this
            // line also fails the test when there is no gallery.
            var gallery = page.Substring(page.IndexOf("class=\"cloudzoom-gallery\""));

            Assert.Contains("data-product-id=\"1\"", gallery);
            Assert.Contains("src=\"/images/thumbs/0000001_contoso-notebook-14_550.png\" alt=\"Picture of Contoso Notebook 14\"", gallery);
            // The main picture is the 550-pixel thumbnail and the options hold the defaults;
            // &#x27; is the HTML-encoded apostrophe.
            Assert.Contains("data-cloudzoom=\"appendSelector: &#x27;.picture-wrapper&#x27;, zoomOffsetX: 10, zoomOffsetY: 0, autoInside: 0, tintOpacity: 0, zoomWidth: 400, zoomHeight: 400, easing: 3, zoomFlyOut: false, disableZoom: &#x27;auto&#x27;\"", gallery);
            // Splitting on <li> gives one more part than there are items, so two entries give
            // three parts.
            Assert.Equal(2, gallery.Split("<li>").Length - 1);
            Assert.Contains("href=\"/images/thumbs/0000002_contoso-notebook-14-side.png\"", gallery);
            Assert.Contains("src=\"/images/thumbs/0000002_contoso-notebook-14-side_100.png\"", gallery);
            // Each entry points at three sizes of the same picture: the full image for zooming,
            // the 550-pixel one for display and the 100-pixel one as the thumbnail.
            Assert.Contains("useZoom: &#x27;.cloudzoom&#x27;, image: &#x27;/images/thumbs/0000002_contoso-notebook-14-side_550.png&#x27;, zoomImage: &#x27;/images/thumbs/0000002_contoso-notebook-14-side.png&#x27;", gallery);
        }

        [Fact]
        public async Task Gallery_is_left_out_when_disabled_and_falls_back_to_the_default_picture_without_pictures()
        {
            await WithSettingsAsync(() => Assert.DoesNotContain("cloudzoom-gallery", _host.Get("/product/1")), ("cloudzoomsettings.enable", "False"));

            // Product 5 has no pictures, so its gallery shows the default image and lists no
            // entries.
            var page = _host.Get("/product/5");
            var gallery = page.Substring(page.IndexOf("class=\"cloudzoom-gallery\""));
            Assert.Contains("src=\"/images/thumbs/default-image_550.png\"", gallery);
            Assert.DoesNotContain("<li>", gallery);
        }

        [Fact]
        public async Task Zoom_position_sets_the_options_and_only_element_keeps_the_parent_selector()
        {
            await WithSettingsAsync(() =>
            {
                var page = _host.Get("/product/1");
                // With the inside position the offset is 0 and the parent selector is empty even
                // though a selector is set. The tint options appear because enabletint is on.
                Assert.Contains("zoomPosition: &#x27;inside&#x27;, zoomOffsetX: 0, captionPosition: &#x27;bottom&#x27;, tintColor: &#x27;#f00&#x27;, tintOpacity: 0.25", page);
                Assert.Contains("data-window-parent-selector=\"\"", page);
            }, ("cloudzoomsettings.zoomposition", "inside"), ("cloudzoomsettings.enabletint", "True"), ("cloudzoomsettings.tintcolor", "#f00"), ("cloudzoomsettings.tintopacity", "0.25"),
                ("cloudzoomsettings.selectoroftheparentelementofthecloudzoomwindow", ".zoom-here"));

            await WithSettingsAsync(() =>
            {
                var page = _host.Get("/product/1");
                // With the element position the parent selector is kept, the element id is passed
                // and the default offset of 10 stays.
                Assert.Contains("data-window-parent-selector=\".zoom-here\"", page);
                Assert.Contains("data-element-id=\"zoom-window\"", page);
                Assert.Contains("zoomOffsetX: 10", page);
            }, ("cloudzoomsettings.zoomposition", "element"), ("cloudzoomsettings.elementid", "zoom-window"),
                ("cloudzoomsettings.selectoroftheparentelementofthecloudzoomwindow", ".zoom-here"));

            Assert.Contains("<option value=\"element\">element</option>", _host.Get("/Admin/CloudZoomAdmin/Settings"));
        }

        [Fact]
        public async Task Settings_page_saves_the_overridden_values_for_the_chosen_store_and_logs_the_change()
        {
            var storeId = _host.Store.Id;
            var page = _host.Get($"/Admin/CloudZoomAdmin/Settings?storeScope={storeId}");
            Assert.Contains("Zoom width (pixels)", page);
            Assert.Contains("name=\"ZoomWidth_OverrideForStore\"", page);
            Assert.Contains("<option selected=\"selected\" value=\"outside\">outside</option>", page);

            // Only ZoomWidth carries an override flag, so only ZoomWidth is stored for the chosen
            // store, while ZoomHeight 999 is posted without one.
            var response = _host.Post($"/Admin/CloudZoomAdmin/Settings?storeScope={storeId}", ("Enable", "true"), ("ZoomWidth", "250"), ("ZoomWidth_OverrideForStore", "true"),
                ("ZoomHeight", "999"), ("TintOpacity", "0.5"), ("SmoothMove", "3"), ("ZoomPosition", "inside"));
            try
            {
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal(250, Settings.GetSettingByKey<int>("cloudzoomsettings.zoomwidth", storeId: storeId));
                // The store value leaves the shared value untouched, and the shared value stays at
                // the default of 400.
                Assert.Equal(400, Settings.GetSettingByKey<int>("cloudzoomsettings.zoomwidth"));
                Assert.Null(await Settings.GetSettingAsync("cloudzoomsettings.zoomheight", storeId));
                Assert.Matches("checked=\"checked\"[^>]* id=\"ZoomWidth_OverrideForStore\"", _host.Get($"/Admin/CloudZoomAdmin/Settings?storeScope={storeId}"));
                // The product page combines the store's width with the shared height.
                Assert.Contains("zoomWidth: 250, zoomHeight: 400", _host.Get("/product/1"));
                Assert.Contains(_host.Resolve<IRepository<ActivityLog>>().Table, a => a.SystemKeyword == "EditCloudZoomSettings" && a.Comment == "Edited the Cloud Zoom settings");
            }
            finally
            {
                // Deletes the store-level row so that other tests see the shared width again.
                await Settings.DeleteSettingAsync(await Settings.GetSettingAsync("cloudzoomsettings.zoomwidth", storeId));
            }
        }

        [Fact]
        public void Validator_found_by_the_startup_limits_tint_opacity_and_smooth_move()
        {
            var validator = _host.Resolve<IValidator<CloudZoomSettingsModel>>();

            // Both values lie outside their ranges, and the errors arrive in the order asserted
            // below.
            var errors = validator.Validate(new CloudZoomSettingsModel { TintOpacity = 1.2, SmoothMove = 0 }).Errors.Select(e => e.ErrorMessage).ToList();

            Assert.Equal(new[] { "The tint opacity must be from 0 to 1.", "The smooth move must be from 1 to 1000." }, errors);
            // The upper bounds are inclusive, so an opacity of 1 and a smooth move of 1000 both
            // pass.
            Assert.True(validator.Validate(new CloudZoomSettingsModel { TintOpacity = 1, SmoothMove = 1000 }).IsValid);
        }

        [Fact]
        public async Task Upgrade_migration_run_at_install_replaces_a_saved_image_container_selector()
        {
            _host.UninstallPlugin(SystemName);
            // The old selector is stored while the plugin is uninstalled, so the install finds it
            // and the migration rewrites it.
            await Settings.SetSettingAsync("cloudzoomsettings.defaultimagecontainerselector", ".picture");

            _host.InstallPlugin(SystemName);

            Assert.Equal(".product-essential .picture-gallery", Settings.GetSettingByKey<string>("cloudzoomsettings.defaultimagecontainerselector"));
        }
    }
}
