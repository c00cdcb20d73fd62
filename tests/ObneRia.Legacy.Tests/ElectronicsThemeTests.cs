/*
 * Tests the Electronics theme plugin on the shared host. The constructor installs the plugin,
 * makes it the store's theme and creates a ThemeData helper in the web application's domain.
 * Dispose restores the DefaultClean theme, uninstalls the plugin and empties the cart, so each
 * test leaves the store as it found it. ThemeData reads and writes settings by their lower-case
 * keys and deletes cart rows directly through the repository. It also calls the route provider's
 * non-public check by reflection. Tests that change a setting restore it in a finally block,
 * because every test in the collection shares the host's database.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Nop.Core.Data;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>Settings and cart rows of the web application's domain (no static member: Mono's remoting fails to load the host's assembly then).</summary>
    public class ThemeData : MarshalByRefObject
    {
        /// <summary>
        /// Returns the stored value string, or null when no setting has that name. The tests
        /// compare it with strings such as "True" and "False".
        /// </summary>
        public string Setting(string name)
        {
            var setting = EngineContext.Current.Resolve<ISettingService>().GetSettingByName(name);
            return setting == null ? null : setting.Value;
        }

        public void SetSetting(string name, string value)
        {
            EngineContext.Current.Resolve<ISettingService>().SetSetting(name, value);
        }

        /// <summary>Runs the theme's route provider's check, having forgotten the theme's integration settings or not.</summary>
        public void CheckIntegrationSettings(bool forget)
        {
            var settings = EngineContext.Current.Resolve<ISettingService>();
            // When forget is false the filter rejects every setting, so nothing is deleted and the
            // check sees the settings as they are. When forget is true, every key under the
            // theme's integration prefix is deleted first.
            foreach (var setting in settings.GetAllSettings().Where(s => forget && s.Name.StartsWith("electronicsthemepluginsintegrationsettings.")))
            {
                settings.DeleteSetting(setting);
            }
            var provider = new ObneRia.Theme.Electronics.RouteProvider();
            // Looks up the non-public instance method by name and invokes it with no arguments. If
            // that method were renamed, GetMethod would return null and this call would fail.
            provider.GetType().GetMethod("CheckThemePluginIntegrationSettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, null);
        }

        public void ClearCart()
        {
            var repository = EngineContext.Current.Resolve<IRepository<ShoppingCartItem>>();
            // ToList copies the rows first, so deleting does not alter the sequence being
            // enumerated.
            foreach (var item in repository.Table.ToList())
            {
                repository.Delete(item);
            }
        }
    }

    [Collection("host")]
    public class ElectronicsThemeTests : IDisposable
    {
        private const string SettingsPage = "Admin/ElectronicsThemeAdmin/Settings";
        private readonly LegacyHostFixture host;
        private ThemeData data;

        public ElectronicsThemeTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Post("Admin/Plugin/Install", "systemName", "Electronics");
            SelectTheme("Sample store", "Electronics");
            // Created after the plugin is installed and the theme selected, and kept for the whole
            // test, including ClearCart in Dispose.
            data = host.InApp<ThemeData>();
        }

        public void Dispose()
        {
            SelectTheme("Sample store", "DefaultClean");
            host.Post("Admin/Plugin/Uninstall", "systemName", "Electronics");
            // Empties the cart so later tests start from a cart total of zero.
            data.ClearCart();
        }

        private void SelectTheme(string storeName, string theme)
        {
            // Store name and theme are always posted together. The footer test changes the name
            // this way, and Dispose and the next constructor set it back.
            host.Post("Admin/Setting/GeneralCommon", "StoreName", storeName, "DefaultStoreTheme", theme);
        }

        private static string Part(string page, string pattern)
        {
            // A failed match gives an empty Value rather than null, so a Contains check then fails
            // instead of throwing.
            return Regex.Match(page, pattern, RegexOptions.Singleline).Value;
        }

        [Fact]
        public void PluginListInstallsWithItsSettingAndUninstalls()
        {
            const string key = "electronicsthemesettings.defaultcategorynavigationenabled";
            host.Post("Admin/Plugin/Uninstall", "systemName", "Electronics");
            // The key is set to "true" while the plugin is uninstalled. Installing writes "False"
            // over it, and uninstalling deletes it again, so the later read returns null.
            data.SetSetting(key, "true");

            Assert.Equal(HttpStatusCode.Found, host.Post("Admin/Plugin/Install", "systemName", "Electronics").StatusCode);
            Assert.Contains("<td class=\"installed\">True</td>", Part(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"Electronics\".*?</tr>"));
            Assert.Contains("<a href=\"/" + SettingsPage + "\">", host.Get("Admin"));
            Assert.Equal("False", data.Setting(key));

            host.Post("Admin/Plugin/Uninstall", "systemName", "Electronics");
            Assert.Contains("<td class=\"installed\">False</td>", Part(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"Electronics\".*?</tr>"));
            Assert.DoesNotContain(SettingsPage, host.Get("Admin"));
            Assert.Null(data.Setting(key));
        }

        [Fact]
        public void StoreThemeIsChosenInTheSettingsAndItsLayoutUsed()
        {
            Assert.Contains("<option selected=\"selected\">Electronics</option>", host.Get("Admin/Setting/GeneralCommon"));
            // The theme's layout marks the body with its class, and DefaultClean's layout has a
            // footer element instead.
            Assert.Contains("<body class=\"theme-electronics\">", host.Get(""));

            SelectTheme("Sample store", "DefaultClean");
            var page = host.Get("");
            Assert.DoesNotContain("theme-electronics", page);
            Assert.Contains("<footer>", page);
        }

        [Fact]
        public void LayoutRendersThePageMetaData()
        {
            var meta = host.InApp<SmartSEOData>();
            // Sets keywords on the Notebooks category through a helper in the app's domain. The
            // finally clears them, so other tests see no keywords.
            meta.SetCategoryMeta("Notebooks", null, "portable");
            try
            {
                Assert.Contains("<meta name=\"keywords\" content=\"portable\" />", host.Get("notebooks"));
            }
            finally
            {
                meta.SetCategoryMeta("Notebooks", null, null);
            }
        }

        [Fact]
        public void SettingsPageSavesTheThemeAndIntegrationSettings()
        {
            // Dotted field names bind to the nested ThemeSettings and PluginsIntegrationSettings
            // parts of the posted model. A 302 is the answer to a successful save.
            Assert.Equal(HttpStatusCode.Found, host.Post(SettingsPage, "ThemeSettings.RemoveCopyright", "true", "PluginsIntegrationSettings.IntegrateNopQuickTabs", "true").StatusCode);

            var page = host.Get(SettingsPage);
            Assert.Contains("<input checked=\"checked\" id=\"ThemeSettings_RemoveCopyright\"", page);
            Assert.Contains("<input checked=\"checked\" id=\"PluginsIntegrationSettings_IntegrateNopQuickTabs\"", page);
            Assert.Equal("True", data.Setting("electronicsthemepluginsintegrationsettings.integratenopquicktabs"));
            // With RemoveCopyright on, the powered-by block renders empty. Posting false
            // afterwards brings its link back.
            Assert.Contains("<div class=\"powered-by\"></div>", host.Get(""));

            host.Post(SettingsPage, "ThemeSettings.RemoveCopyright", "false", "PluginsIntegrationSettings.IntegrateNopQuickTabs", "false");
            Assert.Contains("<div class=\"powered-by\"><a href=", host.Get(""));
        }

        [Fact]
        public void RouteProviderStoresTheIntegrationSettingsOnce()
        {
            data.SetSetting("themepluginsintegrationsettings.integratenopquicktabs", "true");
            data.SetSetting("themepluginsintegrationsettings.integratenopajaxcart", "true");
            try
            {
                // After forgetting, the check recreates the theme keys. Quick tabs comes out
                // "True" while ajax cart and cloud zoom come out "False", even though the general
                // ajax cart key was "true".
                data.CheckIntegrationSettings(true);
                Assert.Equal("True", data.Setting("electronicsthemepluginsintegrationsettings.integratenopquicktabs"));
                Assert.Equal("False", data.Setting("electronicsthemepluginsintegrationsettings.integratenopajaxcart"));
                Assert.Equal("False", data.Setting("electronicsthemepluginsintegrationsettings.integratenopcloudzoom"));

                data.SetSetting("themepluginsintegrationsettings.integratenopquicktabs", "false");
                // Once the theme keys exist, setting the general key to false and running the
                // check again leaves the theme key "True", so the keys are stored once and not
                // overwritten.
                data.CheckIntegrationSettings(false);
                Assert.Equal("True", data.Setting("electronicsthemepluginsintegrationsettings.integratenopquicktabs"));
            }
            finally
            {
                data.SetSetting("themepluginsintegrationsettings.integratenopquicktabs", "false");
                data.SetSetting("themepluginsintegrationsettings.integratenopajaxcart", "false");
                // Forgets and recreates the theme keys after both general keys are reset to false.
                data.CheckIntegrationSettings(true);
            }
        }

        [Fact]
        public void BreadcrumbShowsTheCategoryPathOnCategoryAndProductPages()
        {
            // The \s* pieces allow any whitespace between links. The path is reused for both the
            // product page and the category page.
            const string path = "<a href=\"/\">Home</a>\\s*<span>/</span> <a href=\"/computers\">Computers</a>\\s*<span>/</span> <a href=\"/notebooks\">Notebooks</a>\\s*";
            Assert.Matches(path + "<span>/</span> <strong>Contoso Notebook 16</strong>", host.Get("contoso-notebook-16"));
            // On the category page the path ends with the category link itself, with no bold
            // current item.
            Assert.Matches(path + "</div>", host.Get("notebooks"));
            Assert.DoesNotContain("class=\"breadcrumb\"", host.Get(""));

            data.SetSetting("catalogsettings.categorybreadcrumbenabled", "false");
            try
            {
                Assert.DoesNotContain("class=\"breadcrumb\"", host.Get("notebooks"));
            }
            finally
            {
                data.SetSetting("catalogsettings.categorybreadcrumbenabled", "true");
            }
        }

        [Fact]
        public void CompareListShowsTheComparedProducts()
        {
            // The product is posted to the compare list, and the list then appears on an unrelated
            // page, here notebooks.
            Assert.Equal(HttpStatusCode.Found, host.Post("Catalog/AddProductToCompareList", "productId", "4").StatusCode);
            Assert.Contains("<li><a href=\"/fabrikam-camera-x\">Fabrikam Camera X</a></li>", Part(host.Get("notebooks"), "<ul class=\"compare-products\">.*?</ul>"));
        }

        [Fact]
        public void CartCountSumsTheQuantitiesOfYourCart()
        {
            host.Post("ShoppingCart/AddProductToCart", "productVariantId", "1", "quantity", "2");
            host.Post("ShoppingCart/AddProductToCart", "productVariantId", "3", "quantity", "3");
            // 2 + 3 gives the count 5. This relies on the cart starting empty, which ClearCart in
            // Dispose ensures.
            Assert.Contains("<span class=\"cart-qty\">(5)</span>", host.Get("cart"));

            data.SetSetting("shoppingcartsettings.minishoppingcartenabled", "false");
            try
            {
                // With the mini cart off, the count element disappears.
                Assert.DoesNotContain("cart-qty", host.Get("cart"));
            }
            finally
            {
                data.SetSetting("shoppingcartsettings.minishoppingcartenabled", "true");
            }
        }

        [Fact]
        public void FooterShowsTheYearAndStoreName()
        {
            SelectTheme("Volt Shop", "Electronics");
            // The year is read from the clock when the test runs. The store name posted above is
            // reset to "Sample store" by Dispose.
            Assert.Contains("<div class=\"copyright\">Copyright &copy; " + DateTime.Now.Year + " Volt Shop. All rights reserved.</div>", host.Get(""));
        }
    }
}
