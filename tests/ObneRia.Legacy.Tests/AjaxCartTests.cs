/*
 * Tests the Ajax cart plugin against a running store host shared by the host collection. While
 * installed, the plugin turns off the shop's cart setting, and uninstalling puts it back. The
 * tests also cover its admin settings page, its buy buttons on catalog pages and how it hooks its
 * views into the suite's view engine. The constructor installs the plugin and Dispose uninstalls
 * it, so each test runs with it installed. Requests go over HTTP through the fixture, while
 * AjaxCartChanges, made by the fixture's InApp, reads and changes data through the application's
 * own container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.ViewEngines;
using ObneRia.Nop.Plugins.AjaxCart;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>Store data and settings changed in the web application's domain through its container.</summary>
    public class AjaxCartChanges : MarshalByRefObject
    {
        /// <summary>
        /// It needs the application's running engine, which is why the tests get this class through
        /// the fixture's InApp rather than creating it themselves.
        /// </summary>
        private static T Resolve<T>() where T : class
        {
            return EngineContext.Current.Resolve<T>();
        }

        /// <summary>The shop's setting and the plugin's copy of it.</summary>
        public string CartSettings()
        {
            // Two booleans joined by a space, the shop's value first; for example "False True"
            // right after the plugin is installed.
            return Resolve<ShoppingCartSettings>().DisplayCartAfterAddingProduct + " " + Resolve<NopSettingsCache>().DisplayCartAfterAddingProduct;
        }

        public void DisableBuyButton(string productName, bool disable)
        {
            // Single throws unless exactly one product has this name. The next Single also throws
            // unless that product has exactly one variant.
            var product = Resolve<IRepository<Product>>().Table.Single(p => p.Name == productName);
            var repository = Resolve<IRepository<ProductVariant>>();
            var variant = repository.Table.Single(v => v.ProductId == product.Id);
            variant.DisableBuyButton = disable;
            repository.Update(variant);
        }

        /// <summary>
        /// Whether the plugin's partial views are a location of the suite's view engine after its
        /// route provider's automatic integration ran with the setting on, then off; whether the
        /// engine already holds the plugin's two duplicate controllers.
        /// </summary>
        public string ViewEngineIntegration()
        {
            // First throws when no registered engine implements IViewEnginenorveRia.
            var engine = ViewEngines.Engines.OfType<IViewEnginenorveRia>().First();
            var results = new List<bool>();
            // Order matters: the setting is saved on and the integration run, then saved off and
            // run again. The first result is read after the on run and the second after the off
            // run.
            foreach (var enabled in new[] { true, false })
            {
                var provider = Resolve<IConfigurationProvider<NopAjaxCartSettings>>();
                provider.Settings.EnableAutomaticIntegration = enabled;
                provider.SaveSettings(provider.Settings);
                // AutomaticIntegration is private, so it is invoked by reflection on a new
                // RouteProvider, after the setting has been saved.
                typeof(RouteProvider).GetMethod("AutomaticIntegration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new RouteProvider(), null);
                results.Add(engine.ContainsPartialViewLocationFromat("~/Plugins/ObneRia.Nop.Plugins.AjaxCart/Views/{1}/{0}.cshtml"));
            }
            foreach (var name in new[] { "ObneRia.AjaxCart.Shopping", "Nop.AjaxCart.Product" })
            {
                // Adding a name the engine already holds throws ArgumentException, which is
                // recorded as true. A successful add records false.
                try
                {
                    engine.AddDuplicateControllers(new[] { new DuplicateControllerInfo { DuplicateControllerName = name } });
                    results.Add(false);
                }
                catch (ArgumentException)
                {
                    results.Add(true);
                }
            }
            // The results are joined in order, for example "True False True True".
            return string.Join(" ", results);
        }
    }

    /// <summary>
    /// The host collection gives all its classes one shared store fixture, and xUnit does not run
    /// that collection's tests in parallel.
    /// </summary>
    [Collection("host")]
    public class AjaxCartTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.AjaxCart";
        private const string SettingsPage = "ObneRia.Nop.Plugins.AjaxCart/NopAjaxCartAdmin/Settings";
        private readonly LegacyHostFixture host;
        private readonly AjaxCartChanges changes;

        public AjaxCartTests(LegacyHostFixture host)
        {
            this.host = host;
            changes = host.InApp<AjaxCartChanges>();
            // xUnit builds a new instance for each test, so every test starts right after a fresh
            // install.
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
        }

        public void Dispose()
        {
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        private void Save(bool catalogPages, bool multiProductVariants)
        {
            // EnableAutomaticIntegration is always saved as false, so only the two catalog
            // settings vary between calls.
            host.Post(SettingsPage, "EnableOnCatalogPages", catalogPages.ToString(), "EnableOnMultiProductVariants", multiProductVariants.ToString(), "EnableAutomaticIntegration", "false");
        }

        private static bool Checked(string page, string name)
        {
            // This matches only when checked comes first in the input tag.
            return Regex.IsMatch(page, "<input checked=\"checked\" id=\"" + name + "\"");
        }

        private static bool BuyButton(string page, int productId)
        {
            // This is the button's exact markup, so any change in attribute order or spacing makes
            // the button read as absent.
            return page.Contains("<button type=\"button\" class=\"add-to-cart\" data-productid=\"" + productId + "\">");
        }

        /// <summary>Adds a product from the category page: where the store goes then.</summary>
        private string AddToCart()
        {
            // Variant 5 is posted as a form, with the category page as referrer. Headers.Location
            // is null when the response is not a redirect, and ToString then throws.
            var request = new HttpRequestMessage(HttpMethod.Post, "ShoppingCart/AddProductToCart") { Content = new StringContent("productVariantId=5", Encoding.ASCII, "application/x-www-form-urlencoded") };
            request.Headers.Referrer = new Uri(host.Address, "cameras");
            return host.Send(request).Headers.Location.ToString();
        }

        [Fact]
        public void InstallKeepsTheCartSettingAndSwitchesItOffUninstallPutsItBack()
        {
            try
            {
                // Right after install the shop's setting is off and the plugin's copy is on, so
                // adding to the cart goes back to the referring category page.
                Assert.Equal("False True", changes.CartSettings());
                Assert.Equal(host.Address + "cameras", AddToCart());

                // After uninstall the shop's setting is back on, and adding redirects to /cart.
                host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
                Assert.Equal("True True", changes.CartSettings());
                Assert.Equal("/cart", AddToCart());
            }
            finally
            {
                // This runs even when an assertion above fails.
                host.InApp<ThemeData>().ClearCart();
            }
        }

        [Fact]
        public void AdminMenuOpensTheSettingsPageThatSavesTheSettings()
        {
            // The admin menu must link to the settings page, and the catalog-pages box starts
            // checked.
            Assert.Contains("<a href=\"/" + SettingsPage + "\">Ajax Cart Settings</a>", host.Get("Admin"));
            Assert.True(Checked(host.Get(SettingsPage), "EnableOnCatalogPages"));

            // The page is read again after posting, so the assertions check stored values, not the
            // posted form.
            host.Post(SettingsPage, "EnableOnCatalogPages", "false", "EnableOnMultiProductVariants", "true", "EnableAutomaticIntegration", "true");
            var page = host.Get(SettingsPage);
            Assert.True(!Checked(page, "EnableOnCatalogPages") && Checked(page, "EnableOnMultiProductVariants") && Checked(page, "EnableAutomaticIntegration"));
        }

        [Fact]
        public void CatalogPagesShowTheBuyButtonOfTheSampleProductWithTwoVariants()
        {
            // The product page is visited first, so the recently viewed page has this product to
            // list.
            host.Get("fabrikam-camera-x");
            foreach (var page in new[] { "cameras", "fabrikam", "Catalog/RecentlyAddedProducts", "Catalog/RecentlyViewedProducts" })
            {
                // The page path is the failure message, naming the page that lacked product 4's
                // button.
                Assert.True(BuyButton(host.Get(page), 4), page);
            }
        }

        [Fact]
        public void BuyButtonComesBackOnlyForSeveralVariantsWithBothSettingsOn()
        {
            // Product 5 shows no button once its buy button is disabled. Product 4, with two
            // variants, still shows one under the settings that install leaves.
            changes.DisableBuyButton("Fabrikam Camera Mini", true);
            try
            {
                var page = host.Get("cameras");
                Assert.True(BuyButton(page, 4));
                Assert.False(BuyButton(page, 5));

                // With either setting off, product 4's button goes away; only both on shows it.
                Save(true, false);
                Assert.False(BuyButton(host.Get("cameras"), 4));
                Save(false, true);
                Assert.False(BuyButton(host.Get("cameras"), 4));
            }
            finally
            {
                // Puts the variant's buy button back, even when an assertion fails.
                changes.DisableBuyButton("Fabrikam Camera Mini", false);
            }
        }

        [Fact]
        public void RouteProviderIntegratesThePluginWithTheSuitesViewEngine()
        {
            // Integration on adds the location and off removes it, and both duplicate controllers
            // were already held.
            Assert.Equal("True False True True", changes.ViewEngineIntegration());
        }
    }
}
