/*
 * Exercises catalog, vendor, count, localized-settings and page-helper services against one shared
 * host fixture, which inserts rows into its repositories and resolves services from its container.
 * Each test builds its own entities, then checks only results tied to those new ids or names,
 * because rows from earlier tests in the "host" collection remain. The fixture also exposes a
 * current store and a second store, a default language and an admin role; the store-switching test
 * changes the second store and must put it back for the tests that follow.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Core;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Configuration;
using ObneRia.Nop.Services.Helpers;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>
    /// Settings type with one string and one int, so the per-language round trip below checks both
    /// a text and a numeric property.
    /// </summary>
    public class LocalizedTestSettings
    {
        public string Title { get; set; }
        public int Count { get; set; }
    }

    [Collection("host")]
    public class ServicesTests
    {
        /// <summary>
        /// Shared by every test in the collection, so anything inserted here stays visible to later
        /// tests.
        /// </summary>
        private readonly HostFixture _host;

        public ServicesTests(HostFixture host) => _host = host;

        /// <summary>
        /// Inserts a published manufacturer and returns it with its new Id, which the mappings
        /// below need.
        /// </summary>
        private Manufacturer Manufacturer(string name) => _host.Insert(new Manufacturer { Name = name, Published = true });

        [Fact]
        public async Task Manufacturers_of_a_category_come_from_its_visible_products_and_subcategories()
        {
            // The child points at the parent through ParentCategoryId; only the subcategory query
            // should reach the child's products.
            var parent = _host.Insert(new Category { Name = "Parent", Published = true });
            var child = _host.Insert(new Category { Name = "Child", ParentCategoryId = parent.Id, Published = true });
            var direct = Manufacturer("Direct");
            var inChild = Manufacturer("In child");
            var hidden = Manufacturer("Of unpublished product");
            var featured = Manufacturer("Of featured product");
            // Links one product to a category, marked featured when asked, and to a manufacturer,
            // so each manufacturer is reached through exactly one product.
            void Map(Product p, Category c, Manufacturer m, bool isFeatured = false)
            {
                _host.Insert(new ProductCategory { ProductId = p.Id, CategoryId = c.Id, IsFeaturedProduct = isFeatured });
                _host.Insert(new ProductManufacturer { ProductId = p.Id, ManufacturerId = m.Id });
            }
            Map(_host.InsertProduct("a"), parent, direct);
            Map(_host.InsertProduct("b"), child, inChild);
            // Product "c" is unpublished, so its manufacturer should appear only when hidden
            // products are requested.
            Map(_host.InsertProduct("c", p => p.Published = false), parent, hidden);
            // Product "d" is featured in the parent, and the default query is expected to leave
            // its manufacturer out.
            Map(_host.InsertProduct("d"), parent, featured, isFeatured: true);
            var service = _host.Resolve<IManufacturerServicenorveRia>();

            var onlyDirect = await service.GetManufacturersByCategoryIdAsync(parent.Id);
            var withSubcategories = await service.GetManufacturersByCategoryIdAsync(parent.Id, includeProductsInSubcategories: true);
            var withHidden = await service.GetManufacturersByCategoryIdAsync(parent.Id, showHiddenProducts: true);

            // The default query keeps only "Direct": child products, the unpublished product and
            // the featured product are all excluded.
            Assert.Equal(new[] { "Direct" }, onlyDirect.Select(m => m.Name));
            Assert.Equal(new[] { "Direct", "In child" }, withSubcategories.Select(m => m.Name));
            Assert.Equal(new[] { "Direct", "Of unpublished product" }, withHidden.Select(m => m.Name));
            // Category id 0 is expected to yield null, not an empty list.
            Assert.Null(await service.GetManufacturersByCategoryIdAsync(0));
        }

        [Fact]
        public async Task Manufacturers_of_a_vendor_and_of_products_leave_out_store_limited_products()
        {
            var vendor = _host.Insert(new Vendor { Name = "Vendor", Active = true });
            var shown = Manufacturer("Shown");
            var otherStore = Manufacturer("Other store only");
            var p1 = _host.InsertProduct("p1", p => p.VendorId = vendor.Id);
            var p2 = _host.InsertProduct("p2", p => { p.VendorId = vendor.Id; p.LimitedToStores = true; });
            // p2 is limited to stores and mapped only to the second store, so from the current
            // store its manufacturer should not show.
            _host.Insert(new StoreMapping { EntityName = nameof(Product), EntityId = p2.Id, StoreId = _host.OtherStore.Id });
            _host.Insert(new ProductManufacturer { ProductId = p1.Id, ManufacturerId = shown.Id });
            _host.Insert(new ProductManufacturer { ProductId = p2.Id, ManufacturerId = otherStore.Id });
            var service = _host.Resolve<IManufacturerServicenorveRia>();

            Assert.Equal(new[] { "Shown" }, (await service.GetManufacturersByVendorIdAsync(vendor.Id)).Select(m => m.Name));
            // Listing by product ids applies the same store filter, so passing p2's id still gives
            // only "Shown".
            Assert.Equal(new[] { "Shown" }, (await service.GetManufacturersByProductIdsAsync(new[] { p1.Id, p2.Id })).Select(m => m.Name));

            // The other store, made the current one, gets its own lists and not the first store's.
            var stores = _host.Resolve<IRepository<Store>>();
            // Lowering the second store's DisplayOrder below the first one's is how this test
            // makes it the current store.
            _host.OtherStore.DisplayOrder = -1;
            stores.Update(_host.OtherStore);
            try
            {
                // Resolved again so the lists come from an instance obtained after the store
                // change, not from the one used above.
                service = _host.Resolve<IManufacturerServicenorveRia>();
                // From the second store both products are visible: p1 has no store limit and p2 is
                // mapped there, so both manufacturers count.
                Assert.Equal(2, (await service.GetManufacturersByVendorIdAsync(vendor.Id)).Count);
                Assert.Equal(2, (await service.GetManufacturersByProductIdsAsync(new[] { p1.Id, p2.Id })).Count);
            }
            finally
            {
                // Restoring the order makes the first store current again; skipping this would
                // leave later tests in the shared fixture running against the wrong store.
                _host.OtherStore.DisplayOrder = 1;
                stores.Update(_host.OtherStore);
            }
        }

        [Fact]
        public async Task Vendors_of_a_category_and_of_a_manufacturer_follow_the_product_filters()
        {
            var category = _host.Insert(new Category { Name = "Vendors", Published = true });
            var manufacturer = Manufacturer("Vendors' manufacturer");
            var seen = _host.Insert(new Vendor { Name = "Seen", Active = true });
            var ofFeatured = _host.Insert(new Vendor { Name = "Of featured", Active = true });
            var ofAclProduct = _host.Insert(new Vendor { Name = "Of ACL product", Active = true });
            var p1 = _host.InsertProduct("v1", p => p.VendorId = seen.Id);
            var p2 = _host.InsertProduct("v2", p => p.VendorId = ofFeatured.Id);
            var p3 = _host.InsertProduct("v3", p => { p.VendorId = ofAclProduct.Id; p.SubjectToAcl = true; });
            var p4 = _host.InsertProduct("v4", p => p.VendorId = seen.Id);
            // The ACL record grants p3 only to a role id offset from the admin role, so p3 is
            // expected to be hidden from the current customer.
            _host.Insert(new AclRecord { EntityName = nameof(Product), EntityId = p3.Id, CustomerRoleId = _host.AdminRole.Id + 100 });
            foreach (var (product, isFeatured) in new[] { (p1, false), (p2, true), (p3, false), (p4, false) })
            {
                _host.Insert(new ProductCategory { ProductId = product.Id, CategoryId = category.Id, IsFeaturedProduct = isFeatured });
                _host.Insert(new ProductManufacturer { ProductId = product.Id, ManufacturerId = manufacturer.Id, IsFeaturedProduct = isFeatured });
            }
            var service = _host.Resolve<IVendorServicenorveRia>();

            // "Seen" appears once even though two of its products, p1 and p4, are in the category;
            // the featured p2 and the ACL-bound p3 drop out.
            Assert.Equal(new[] { "Seen" }, (await service.GetVendorsByCategoryIdAsync(category.Id)).Select(v => v.Name));
            Assert.Equal(new[] { "Seen" }, (await service.GetVendorsByManufacturerIdAsync(manufacturer.Id)).Select(v => v.Name));
            // With both flags set, the featured and ACL-bound products count as well, so all three
            // vendors return.
            Assert.Equal(3, (await service.GetVendorsByCategoryIdAsync(category.Id, true, true)).Count);
        }

        [Fact]
        public async Task Product_counts_of_a_manufacturer_and_a_vendor_respect_acl_and_store()
        {
            var vendor = _host.Insert(new Vendor { Name = "Counted", Active = true });
            var manufacturer = Manufacturer("Counted");
            var allowed = _host.InsertProduct("allowed", p => { p.VendorId = vendor.Id; p.SubjectToAcl = true; });
            // The ACL record grants "allowed" to the admin role, and the store mappings below
            // place it in both stores.
            _host.Insert(new AclRecord { EntityName = nameof(Product), EntityId = allowed.Id, CustomerRoleId = _host.AdminRole.Id });
            foreach (var store in new[] { _host.Store, _host.OtherStore })
                _host.Insert(new StoreMapping { EntityName = nameof(Product), EntityId = allowed.Id, StoreId = store.Id });
            // "denied" is subject to ACL but has no ACL record, so it is expected never to count.
            var denied = _host.InsertProduct("denied", p => { p.VendorId = vendor.Id; p.SubjectToAcl = true; });
            // "other store" is limited to stores but mapped to none, so it counts only when no
            // store id is given.
            var otherStore = _host.InsertProduct("other store", p => { p.VendorId = vendor.Id; p.LimitedToStores = true; });
            // Its availability ended a day ago; it is expected to be left out of the vendor count
            // and has no manufacturer link.
            _host.InsertProduct("expired", p => { p.VendorId = vendor.Id; p.AvailableEndDateTimeUtc = DateTime.UtcNow.AddDays(-1); });
            foreach (var product in new[] { allowed, denied, otherStore })
                _host.Insert(new ProductManufacturer { ProductId = product.Id, ManufacturerId = manufacturer.Id });
            var service = _host.Resolve<IProductsCountServicenorveRia>();

            Assert.Equal(1, await service.GetVendorProductNumberAsync(vendor.Id, _host.Store.Id));
            // Without a store id the store limit is not applied: "allowed" plus "other store"
            // gives 2, while "denied" and "expired" stay out.
            Assert.Equal(2, await service.GetVendorProductNumberAsync(vendor.Id));
            // Through the manufacturer only "allowed" passes both the ACL and the store check, so
            // the count is 1.
            Assert.Equal(1, await service.GetManufacturerProductNumberAsync(manufacturer.Id, _host.Store.Id));
        }

        [Fact]
        public async Task Per_language_settings_are_stored_and_read_back_for_two_languages()
        {
            var german = _host.Insert(new Language { Name = "Deutsch", LanguageCulture = "de-DE", Published = true, DisplayOrder = 2 });
            var settings = _host.Resolve<ILocalizedSettingService>();
            await settings.SetSettingAsync("test.greeting", "Hello", _host.Language);
            await settings.SetSettingAsync("test.greeting", "Hallo", german);
            // A null language stores the shared value that acts as the fallback for languages
            // without their own value.
            await settings.SetSettingAsync("test.greeting", "Hi", null);

            Assert.Equal("Hello", await settings.GetSettingByKeyAsync<string>("test.greeting", _host.Language));
            Assert.Equal("Hallo", await settings.GetSettingByKeyAsync<string>("test.greeting", german));
            // Id 999 has no stored value, so it tests the fallback.
            var french = new Language { Id = 999 };
            Assert.Equal("Hi", await settings.GetSettingByKeyAsync<string>("test.greeting", french, loadSharedValueIfNotFound: true));
            // Without the fallback flag the same lookup gives null instead of "Hi".
            Assert.Null(await settings.GetSettingByKeyAsync<string>("test.greeting", french));
            // No value exists under this key, so the supplied default of 5 is returned.
            Assert.Equal(5, await settings.GetSettingByKeyAsync("test.greeting.count", french, 5));

            var provider = _host.Resolve<ILocalizedConfigurationProvider<LocalizedTestSettings>>();
            // Each language id gets its own stored copy of the settings object.
            provider.SaveSettings(new LocalizedTestSettings { Title = "English title", Count = 1 }, _host.Language.Id);
            provider.SaveSettings(new LocalizedTestSettings { Title = "Deutscher Titel", Count = 2 }, german.Id);
            // A separately resolved provider reads back what was saved, so the values come from
            // storage rather than from the object passed to SaveSettings.
            var reader = _host.Resolve<ILocalizedConfigurationProvider<LocalizedTestSettings>>();

            Assert.Equal("English title", reader.GetSettings(_host.Language.Id).Title);
            Assert.Equal(2, reader.GetSettings(german.Id).Count);
            Assert.Equal("Deutscher Titel", reader.GetSettings(german.Id).Title);
        }

        [Fact]
        public void Page_builder_renders_distinct_script_and_css_tags_in_order()
        {
            var builder = new PageBuildernorveRia();
            // The null entry is expected to be skipped.
            builder.AddScriptParts("/b.js", "/c.js", null);
            // Appending puts "/a.js" ahead of the parts already added, which is why it comes first
            // in the expected order.
            builder.AppendScriptParts("/a.js");
            // Adding "/b.js" a second time must not produce a second tag.
            builder.AddScriptParts("/b.js");
            // The same stylesheet twice should render a single link tag.
            builder.AddCssFileParts("/site.css", "/site.css");

            var scripts = builder.GenerateScripts();

            Assert.Equal(new[] { "/a.js", "/b.js", "/c.js" },
                System.Text.RegularExpressions.Regex.Matches(scripts, "src=\"([^\"]+)\"").Select(m => m.Groups[1].Value));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(builder.GenerateCssFiles(), "<link"));
        }

        [Fact]
        public void Tree_adds_children_reparents_and_searches_breadth_first()
        {
            var tree = new Tree<string>("root");
            // Each Add takes a node value and then its parent's value; the expectations below
            // assume a parent not yet in the tree appears under the root, as "a" does here.
            tree.Add("b", "a");
            tree.Add("c", "b");
            tree.Add("x", "c");
            // "c" already sits under "b", and this moves it under "a" together with its child "x".
            tree.Add("c", "a");
            // "x" is now a descendant of "a", so this move is expected to have no effect; the
            // check that "a" still hangs under "root" relies on that.
            tree.Add("a", "x");

            Assert.Equal("a", tree.Search("c").ParentNode.Value);
            Assert.Equal("x", tree.Search("c").ChildNodes.Single().Value);
            Assert.Equal("x", tree.Search("x").Value);
            Assert.Equal("root", tree.Search("a").ParentNode.Value);
            Assert.Null(tree.Search("missing"));
            // Putting the root beneath a new node is likewise expected to leave the root without a
            // parent.
            tree.Add("root", "new");
            Assert.Null(tree.Search("root").ParentNode);
        }
    }
}

namespace ObneRia.Tests
{
    /// <summary>
    /// Uses the same "host" collection, so it shares the fixture and its current store with the
    /// tests above.
    /// </summary>
    [Collection("host")]
    public class ProductServicesTests
    {
        private readonly HostFixture _host;

        public ProductServicesTests(HostFixture host) => _host = host;

        [Fact]
        public async Task Bulk_update_saves_every_product_and_the_store_helper_keeps_the_current_stores()
        {
            var shared = _host.InsertProduct("bulk shared");
            // Limited to stores and mapped only to the second store, so the store helper should
            // drop it.
            var limited = _host.InsertProduct("bulk other store", p => p.LimitedToStores = true);
            _host.Insert(new StoreMapping { EntityName = nameof(Product), EntityId = limited.Id, StoreId = _host.OtherStore.Id });
            // Prices change only in memory; the bulk update is what writes them.
            shared.Price = 10;
            limited.Price = 20;

            await _host.Resolve<ObneRia.Nop.Services.Products.IProductServicenorveRia>().UpdateBulkAsync(new[] { shared, limited });
            // A deferred query, evaluated again by the store helper and by the price check, so
            // both read the saved rows; the "bulk " prefix singles out the two products made here.
            var products = _host.Resolve<IRepository<Product>>().Table.Where(p => p.Name.StartsWith("bulk "));
            var inStore = (await _host.Resolve<IStoreHelper>().GetProductsForCurrentStoreAsync(products)).Select(p => p.Name).ToList();

            // Ordering by Id gives shared, then limited, so 10 then 20 shows that both products
            // were saved.
            Assert.Equal(new[] { 10m, 20m }, products.OrderBy(p => p.Id).Select(p => p.Price));
            Assert.Equal(new[] { "bulk shared" }, inStore);
        }
    }
}
