/*
 * Integration tests for the carousel plugin that drive its admin controller and storefront through
 * HTTP against the shared host. They cover install and uninstall effects, per-store general
 * settings, and carousel create, edit and delete with entity settings, store mappings and locales.
 * They also cover storefront item lists per data source, validation messages, and the migration
 * that backfills entity settings. CreateCarousel makes a carousel through the admin form and
 * places it in a widget zone. CarouselProductIds reads back the product ids a rendered carousel
 * holds. Tests that create carousels delete them at the end, so later tests render the home page
 * without them.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using ObneRia.Nop.EntitySettings.Domain;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Mappings.Services;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Services;
using Xunit;

namespace ObneRia.Tests
{
    [Collection("host")]
    public class JCarouselTests
    {
        private const string SystemName = "ObneRia.Nop.Plugins.JCarousel";
        private readonly HostFixture _host;

        /// <summary>
        /// xUnit creates a new instance for each test, so this check runs before every test. It
        /// looks for the plugin's row, marked installed, in the admin plugin list, whitespace
        /// included. When that text is absent, it installs the plugin and restarts the host.
        /// </summary>
        public JCarouselTests(HostFixture host)
        {
            _host = host;
            if (!_host.Get("/Admin/Plugin/List").Contains($"data-systemname=\"{SystemName}\">\n            <td>norveRia</td>\n            <td>ObneRia JCarousel</td>\n            <td>{SystemName}</td>\n            <td>4.60.0</td>\n            <td class=\"installed\">True"))
            {
                _host.InstallPlugin(SystemName);
                _host.Restart();
            }
        }

        /// <summary>
        /// Posts the admin create form with a localized title for the fixture's language, finds the
        /// new carousel by name, and then posts a widget mapping so it renders in widgetZone at
        /// display order 0. Each test passes a different name, so the lookup finds the carousel
        /// just created.
        /// </summary>
        private Carousel CreateCarousel(string name, string dataSource, int numberOfItems, string widgetZone = "home_page_bottom")
        {
            _host.Post("/Admin/JCarouselAdmin/Create", ("Name", name), ("Title", name + " title"), ("DataSourceType", dataSource),
                ("JCarouselEntitySettings.NumberOfItems", numberOfItems.ToString()), ("JCarouselEntitySettings.ShowTitle", "true"),
                ("Locales[0].LanguageId", _host.Language.Id.ToString()), ("Locales[0].Title", name + " localized"), ("save", "save"));
            var carousel = _host.Resolve<IJCarouselService>().GetCarouselByNameAsync(name).Result;
            _host.Post("/Admin/WidgetMappingsAdmin/Create", ("entityId", carousel.Id.ToString()), ("entityType", EntityType.Nop_Plugins_JCarousel.ToString()), ("widgetZone", widgetZone), ("displayOrder", "0"));
            return carousel;
        }

        /// <summary>
        /// Locates the carousel element by the id prefix "jcarousel-{id}-" and collects
        /// data-productid values up to the first "&lt;/ul&gt;" in page order. For example, a
        /// carousel listing products 5 then 2 yields ["5", "2"]. It fails with a message when the
        /// carousel is not rendered.
        /// </summary>
        private static string[] CarouselProductIds(string page, int carouselId)
        {
            var start = page.IndexOf($"id=\"jcarousel-{carouselId}-", System.StringComparison.Ordinal);
            Assert.True(start >= 0, "the carousel is not on the page");
            var html = page.Substring(start, page.IndexOf("</ul>", start, System.StringComparison.Ordinal) - start);
            return Regex.Matches(html, "data-productid=\"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// Returns the CREATE statement SQLite keeps in sqlite_master for the table, or null when
        /// no such table exists. The install test uses this as an existence check.
        /// </summary>
        private static string TableSql(string table)
        {
            using var db = DataSettingsManager.CreateDataConnection();
            return db.Query<string>("select sql from sqlite_master where type = 'table' and name = @name", new DataParameter("name", table)).FirstOrDefault();
        }

        [Fact]
        public void Install_activates_the_widget_and_adds_the_menu_and_uninstall_removes_table_and_mappings()
        {
            // Install must have created the table, added the plugin to the active widgets, added
            // admin menu links, and added a configure link on the plugin list.
            Assert.NotNull(TableSql("SS_JC_JCarousel"));
            Assert.Contains(SystemName, _host.Resolve<WidgetSettings>().ActiveWidgetSystemNames);
            var admin = _host.Get("/Admin");
            Assert.Contains("<a href=\"/Admin/JCarouselAdmin/List\">Manage carousels</a>", admin);
            Assert.Contains("<a href=\"/Admin/JCarouselAdmin/Settings\">Settings</a>", admin);
            Assert.Contains("href=\"http://localhost/Admin/JCarouselAdmin/Settings\"", _host.Get("/Admin/Plugin/List"));
            // A mapping for carousel id 77, which has no carousel row. It shows that uninstall
            // clears mappings of the whole entity type.
            _host.Resolve<IEntityMappingService>().InsertEntityMapping(new EntityMapping { EntityType = EntityType.Nop_Plugins_JCarousel, EntityId = 77, MappedEntityId = 1, MappingType = MappingType.Product });

            // Reinstalling and restarting in finally keeps the plugin available to the rest of the
            // collection, even when an assertion fails.
            _host.UninstallPlugin(SystemName);
            try
            {
                Assert.Null(TableSql("SS_JC_JCarousel"));
                Assert.Empty(_host.Resolve<IEntityMappingService>().GetAllMappingsByEntityType(EntityType.Nop_Plugins_JCarousel));
            }
            finally
            {
                _host.InstallPlugin(SystemName);
                _host.Restart();
            }
        }

        [Fact]
        public async Task General_settings_page_saves_enable_for_the_chosen_store()
        {
            // Works on the second store, so the saved override does not touch the default value.
            var storeScope = _host.OtherStore.Id;
            // Before saving, the second store's form shows Enable checked.
            Assert.Contains("name=\"Enable\" value=\"true\" checked=\"checked\"", _host.Get($"/Admin/JCarouselAdmin/Settings?storeScope={storeScope}"));

            // Enable_OverrideForStore marks the field as overridden, so false is stored for this
            // store's id only.
            _host.Post($"/Admin/JCarouselAdmin/Settings?storeScope={storeScope}", ("Enable", "false"), ("Enable_OverrideForStore", "true"));

            var settings = _host.Resolve<ISettingService>();
            // The store value is false while the value for all stores stays true.
            Assert.False(await settings.GetSettingByKeyAsync("jcarouselgeneralsettings.enable", true, storeScope));
            Assert.True(await settings.GetSettingByKeyAsync("jcarouselgeneralsettings.enable", false));
            // Removes the override so later tests see Enable true in every store.
            await settings.DeleteSettingAsync(await settings.GetSettingAsync("jcarouselgeneralsettings.enable", storeScope));
        }

        [Fact]
        public async Task Carousel_admin_creates_edits_with_settings_stores_and_locales_and_deletes()
        {
            var carousel = CreateCarousel("Admin carousel", "RecentlyAddedProducts", 5);
            Assert.Contains("Admin carousel", _host.Get("/Admin/JCarouselAdmin/List"));
            var edit = _host.Get($"/Admin/JCarouselAdmin/Edit/{carousel.Id}");
            // The edit page must host each mapping component, with element ids suffixed by the
            // carousel id.
            foreach (var component in new[] { "widget-mappings", "product-mappings", "category-mappings", "manufacturer-mappings", "vendor-mappings" })
                Assert.Contains($"id=\"{component}-{carousel.Id}\"", edit);
            Assert.Contains("value=\"Admin carousel localized\"", edit);

            // One post changes the data source, the item count, the store limit with the main
            // store selected, and the localized title.
            _host.Post("/Admin/JCarouselAdmin/Edit", ("Id", carousel.Id.ToString()), ("Name", "Admin carousel"), ("DataSourceType", "MarkedAsNewProducts"),
                ("JCarouselEntitySettings.NumberOfItems", "2"), ("LimitedToStores", "true"), ("StoreMappingModel.SelectedStoreIds", _host.Store.Id.ToString()),
                ("Locales[0].LanguageId", _host.Language.Id.ToString()), ("Locales[0].Title", "Edited title"), ("save", "save"));

            var saved = await _host.Resolve<IJCarouselService>().GetCarouselByIdAsync(carousel.Id);
            Assert.Equal("MarkedAsNewProducts", saved.DataSourceType);
            Assert.Equal(2, saved.JCarouselEntitySettings.NumberOfItems);
            Assert.True(saved.LimitedToStores);
            // Exactly one store mapping, for the main store.
            Assert.Equal(new[] { _host.Store.Id }, _host.Resolve<IRepository<StoreMapping>>().Table.Where(m => m.EntityName == nameof(Carousel) && m.EntityId == carousel.Id).Select(m => m.StoreId));
            Assert.Equal("Edited title", _host.Resolve<IRepository<LocalizedProperty>>().Table.First(p => p.LocaleKeyGroup == nameof(Carousel) && p.EntityId == carousel.Id).LocaleValue);

            // Delete must remove both the carousel and its entity setting rows.
            _host.Post("/Admin/JCarouselAdmin/Delete", ("id", carousel.Id.ToString()));
            Assert.Null(await _host.Resolve<IJCarouselService>().GetCarouselByIdAsync(carousel.Id));
            Assert.False(_host.Resolve<IRepository<EntitySetting>>().Table.Any(s => s.EntityType == EntityType.Nop_Plugins_JCarousel && s.EntityId == carousel.Id));
        }

        [Fact]
        public async Task Storefront_carousel_limits_its_items_appends_mapped_ones_and_leaves_out_hidden_and_other_store_products()
        {
            // Two homepage products that must not show: one unpublished, and one limited to
            // stores.
            _host.InsertProduct("Hidden homepage product", p => { p.ShowOnHomepage = true; p.Published = false; });
            var otherStore = _host.InsertProduct("Other store homepage product", p => { p.ShowOnHomepage = true; p.LimitedToStores = true; p.DisplayOrder = 100; });
            // Ties that product to the second store only, while the page below is requested for
            // the main store.
            _host.Insert(new StoreMapping { EntityName = nameof(Product), EntityId = otherStore.Id, StoreId = _host.OtherStore.Id });
            var limited = CreateCarousel("Limited carousel", "HomePageFeaturedProducts", 2);
            var full = CreateCarousel("Full carousel", "HomePageFeaturedProducts", 10);
            // Product 5 is mapped by hand onto the full carousel. The test expects it at the end
            // of the list, after the data-source items.
            _host.Resolve<IEntityMappingService>().InsertEntityMapping(new EntityMapping { EntityType = EntityType.Nop_Plugins_JCarousel, EntityId = full.Id, MappedEntityId = 5, MappingType = MappingType.Product });

            var page = _host.Get("/");

            // NumberOfItems 2 keeps only the first two items. The full carousel ends with the
            // mapped product 5 and shows neither inserted product.
            Assert.Equal(new[] { "1", "2" }, CarouselProductIds(page, limited.Id));
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, CarouselProductIds(page, full.Id));
            Assert.Contains("Limited carousel localized", page);

            // Renaming product 2 must show on the next page load. The name is then set back for
            // the later tests that expect it.
            var product = await _host.Resolve<IProductService>().GetProductByIdAsync(2);
            product.Name = "Renamed notebook";
            await _host.Resolve<IProductService>().UpdateProductAsync(product);
            Assert.Contains("Renamed notebook", _host.Get("/"));
            product.Name = "Contoso Notebook 16";
            await _host.Resolve<IProductService>().UpdateProductAsync(product);

            foreach (var carousel in new[] { limited, full })
                await _host.Resolve<IJCarouselService>().DeleteCarouselAsync(carousel);
        }

        [Fact]
        public async Task Storefront_carousel_of_hand_picked_products_shows_each_once()
        {
            // With data source None, only hand-picked products appear.
            var carousel = CreateCarousel("Picked carousel", "None", 10);
            foreach (var productId in new[] { 5, 2 })
                _host.Resolve<IEntityMappingService>().InsertEntityMapping(new EntityMapping { EntityType = EntityType.Nop_Plugins_JCarousel, EntityId = carousel.Id, MappedEntityId = productId, MappingType = MappingType.Product });

            // Mapped as 5 then 2, and expected in that order, each product once.
            Assert.Equal(new[] { "5", "2" }, CarouselProductIds(_host.Get("/"), carousel.Id));
            await _host.Resolve<IJCarouselService>().DeleteCarouselAsync(carousel);
        }

        [Fact]
        public async Task Carousel_admin_shows_each_validation_message_once()
        {
            // The name is missing and the image size is negative. Each error text must appear
            // exactly once on the returned page.
            var page = await _host.Post("/Admin/JCarouselAdmin/Create", ("Title", "Invalid"), ("DataSourceType", "None"),
                ("JCarouselEntitySettings.ProductImageSize", "-1"), ("save", "save")).Content.ReadAsStringAsync();

            Assert.Single(Regex.Matches(page, "The name is required."));
            Assert.Single(Regex.Matches(page, "The image size must not be negative."));
        }

        [Fact]
        public async Task Storefront_carousels_of_manufacturers_vendors_and_categories_render_their_boxes()
        {
            var manufacturers = CreateCarousel("Manufacturer carousel", "Manufacturers", 10);
            // Vendors with NumberOfItems 1, so exactly one vendor box is expected.
            var vendors = CreateCarousel("Vendor carousel", "Vendors", 1);
            var categories = CreateCarousel("Category carousel", "HomePageCategories", 10);
            var notebooks = _host.Resolve<IRepository<Category>>().Table.First(c => c.Name == "Notebooks");
            // The category carousel gets Notebooks through an explicit category mapping.
            _host.Resolve<IEntityMappingService>().InsertEntityMapping(new EntityMapping { EntityType = EntityType.Nop_Plugins_JCarousel, EntityId = categories.Id, MappedEntityId = notebooks.Id, MappingType = MappingType.Category });

            var page = _host.Get("/");

            Assert.Contains("<div class=\"manufacturer-item\" data-manufacturerid=\"1\">", page);
            // Takes the img src of manufacturer 1's box and fetches it; the URL must return a PNG.
            var placeholder = Regex.Match(page, "data-manufacturerid=\"1\">\\s*<img src=\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal("image/png", (await _host.Client.GetAsync(placeholder)).EnsureSuccessStatusCode().Content.Headers.ContentType?.MediaType);
            Assert.Single(Regex.Matches(page, "class=\"vendor-item\""));
            Assert.Contains($"<div class=\"category-item\" data-categoryid=\"{notebooks.Id}\">", page);
            foreach (var carousel in new[] { manufacturers, vendors, categories })
                await _host.Resolve<IJCarouselService>().DeleteCarouselAsync(carousel);
        }

        [Fact]
        public void Entity_settings_migration_gives_existing_carousels_the_default_settings()
        {
            // Inserted through the repository directly, so no entity setting rows are written for
            // it.
            var carousel = new Carousel { Name = "Old carousel", DataSourceType = "None" };
            _host.Resolve<IRepository<Carousel>>().InsertAsync(carousel).Wait();
            // Removes the migration's VersionInfo row so the runner treats it as not applied, and
            // ApplyUpMigrations runs it again.
            using (var db = DataSettingsManager.CreateDataConnection())
                db.Execute("delete from VersionInfo where Description = @description", new DataParameter("description", "JCarousel missing entity settings schema"));

            _host.Resolve<IMigrationManager>().ApplyUpMigrations(typeof(Carousel).Assembly);

            var loaded = _host.Resolve<IJCarouselService>().GetCarouselByIdAsync(carousel.Id).Result;
            // The migration must give the carousel the default of 10 items and store it as a row
            // with key "JCarouselEntitySettings.NumberOfItems".
            Assert.Equal(10, loaded.JCarouselEntitySettings.NumberOfItems);
            Assert.True(_host.Resolve<IRepository<EntitySetting>>().Table.Any(s => s.EntityId == carousel.Id && s.Key == "JCarouselEntitySettings.NumberOfItems"));
            _host.Resolve<IJCarouselService>().DeleteCarouselAsync(loaded).Wait();
        }
    }
}
