/*
 * Tests a catalog-filtering plugin against the older host. The plugin is installed before each
 * test and uninstalled after it, and the checks go through the host's admin pages, the category
 * page at the slug "lenses" and the filtered-products action. LensCatalog, a MarshalByRefObject,
 * is reached through the host's InApp. It builds a small catalog of four lenses once and caches it
 * in a static field. Its Search calls the plugin's product search directly, so the filtering rules
 * can be checked without pages. The page tests read HTML with regular expressions: Form cuts out
 * the filters form, Query rebuilds what that form would submit, and Products and State read the
 * results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>
    /// A category "Lenses" (sub-category "Zoom lenses") made in the web application's domain, and
    /// the plugin's search over it resolved from the host's container.
    /// </summary>
    public class LensCatalog : MarshalByRefObject
    {
        /// <summary>
        /// Returns the ids of "Lenses" and "Zoom lenses", in that order, creating the catalog on
        /// the first call.
        /// </summary>
        public int[] Categories()
        {
            return LensCatalogData.Categories();
        }

        /// <summary>
        /// The names of the products found (comma-separated), "/" and the number of all found.
        /// </summary>
        public string Search(decimal? min, decimal? max, string options, string makers, int orderBy, int pageIndex, int pageSize, bool subcategories)
        {
            return LensCatalogData.Search(min, max, options, makers, orderBy, pageIndex, pageSize, subcategories);
        }

        /// <summary>
        /// Reads a stored setting as text; the tests expect the plugin's widget zone here while it
        /// is installed and null or empty after uninstall.
        /// </summary>
        public string Setting(string name)
        {
            return EngineContext.Current.Resolve<ISettingService>().GetSettingByKey<string>(name);
        }

        /// <summary>
        /// Marks the product as featured in its category, or not.
        /// </summary>
        public void Feature(string name, bool featured)
        {
            // Single throws unless exactly one product has this name and it has exactly one
            // category mapping, which holds for each of the four lenses.
            var productId = EngineContext.Current.Resolve<IRepository<Product>>().Table.Single(p => p.Name == name).Id;
            var repository = EngineContext.Current.Resolve<IRepository<ProductCategory>>();
            var mapping = repository.Table.Single(pc => pc.ProductId == productId);
            mapping.IsFeaturedProduct = featured;
            repository.Update(mapping);
        }
    }

    /// <summary>
    /// Static, so the catalog is made once in the domain where it runs, by whichever test asks
    /// first; every later test sees the same rows.
    /// </summary>
    internal static class LensCatalogData
    {
        private static int[] categoryIds;

        /// <summary>
        /// The following rows use the Id of the entity just inserted, so the repository's insert
        /// must fill it before this returns.
        /// </summary>
        private static T Insert<T>(T entity) where T : BaseEntity
        {
            EngineContext.Current.Resolve<IRepository<T>>().Insert(entity);
            return entity;
        }

        /// <summary>
        /// Looks an option up by name alone, so option names must be unique across all
        /// specification attributes; Single throws on a missing or repeated name.
        /// </summary>
        private static SpecificationAttributeOption Option(string name)
        {
            return EngineContext.Current.Resolve<IRepository<SpecificationAttributeOption>>().Table.Single(o => o.Name == name);
        }

        public static int[] Categories()
        {
            // Without this early return a second call would insert a second copy of the whole
            // catalog.
            if (categoryIds != null)
            {
                return categoryIds;
            }
            // PageSize 2 makes three matching products span two pages in the paging tests;
            // PriceRanges feeds the store's own price filter, whose first range reads " - 100".
            var lenses = Insert(new Category { Name = "Lenses", Published = true, PageSize = 2, PriceRanges = "-100;100-" });
            Insert(new UrlRecord { EntityId = lenses.Id, EntityName = "Category", Slug = "lenses", IsActive = true });
            var zoom = Insert(new Category { Name = "Zoom lenses", ParentCategoryId = lenses.Id, Published = true, PageSize = 2 });
            // Each entry is "attribute:option,option", giving Mount with M-A and M-B, and Weight
            // with Light and Heavy.
            foreach (var attribute in new[] { "Mount:M-A,M-B", "Weight:Light,Heavy" })
            {
                var specification = Insert(new SpecificationAttribute { Name = attribute.Split(':')[0] });
                foreach (var name in attribute.Split(':')[1].Split(','))
                {
                    Insert(new SpecificationAttributeOption { SpecificationAttributeId = specification.Id, Name = name });
                }
            }
            var finish = Insert(new ProductAttribute { Name = "Finish" });
            var makers = new[] { "Lensmaker", "Glassworks", "Zoomworks" }.ToDictionary(n => n, n => Insert(new Manufacturer { Name = n, Published = true }));
            // Adds a product with one variant (price, optional special price and its end), one
            // category, one manufacturer, the named specification options and one Finish attribute
            // with the given values.
            Action<string, Category, decimal, decimal?, DateTime?, string, string, string> product = (name, category, price, special, specialEnd, maker, options, finishes) =>
            {
                var p = Insert(new Product { Name = name, Published = true, CreatedOnUtc = DateTime.UtcNow });
                var variant = Insert(new ProductVariant { ProductId = p.Id, Price = price, SpecialPrice = special, SpecialPriceEndDateTimeUtc = specialEnd, Published = true });
                Insert(new ProductCategory { ProductId = p.Id, CategoryId = category.Id });
                Insert(new ProductManufacturer { ProductId = p.Id, ManufacturerId = makers[maker].Id });
                foreach (var option in options.Split(','))
                {
                    Insert(new ProductSpecificationAttribute { ProductId = p.Id, SpecificationAttributeOptionId = Option(option).Id });
                }
                var variantAttribute = Insert(new ProductVariantAttribute { ProductVariantId = variant.Id, ProductAttributeId = finish.Id });
                foreach (var value in finishes.Split(','))
                {
                    Insert(new ProductVariantAttributeValue { ProductVariantAttributeId = variantAttribute.Id, Name = value });
                }
            };
            // Lens A's special price 50 has no end, so it is current. Lens B's special price 30
            // ended a day ago, leaving 80. Lens C has only 200. Lens D is alone in the
            // subcategory, is made by Zoomworks and has no Weight option.
            product("Lens A", lenses, 100, 50, null, "Lensmaker", "M-A,Light", "Black");
            product("Lens B", lenses, 80, 30, DateTime.UtcNow.AddDays(-1), "Glassworks", "M-B,Light", "Silver");
            product("Lens C", lenses, 200, null, null, "Glassworks", "M-A,Heavy", "Black,Silver");
            product("Lens D", zoom, 150, null, null, "Zoomworks", "M-B", "Black");
            return categoryIds = new[] { lenses.Id, zoom.Id };
        }

        public static string Search(decimal? min, decimal? max, string options, string makers, int orderBy, int pageIndex, int pageSize, bool subcategories)
        {
            // Options are grouped by their attribute, so "M-A,M-B,Light" becomes one Mount filter
            // with M-A and M-B and one Weight filter with Light; a null or empty string adds no
            // filter.
            var specification = new SpecificationFilterModelDTO();
            foreach (var group in (options ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Option).GroupBy(o => o.SpecificationAttributeId))
            {
                specification.SpecificationFilterDTOs.Add(new SpecificationFilterDTO { Id = group.Key, SelectedFilterIds = group.Select(o => o.Id).ToList() });
            }
            // A null makers gives one empty name, which matches no manufacturer and leaves the
            // selection empty; the names must match exactly.
            var manufacturer = new ManufacturerFilterModelDTO { SelectedFilterIds = EngineContext.Current.Resolve<IRepository<Manufacturer>>().Table
                .Where(m => (makers ?? string.Empty).Split(',').Contains(m.Name)).Select(m => m.Id).ToList() };
            // Searches "Lenses" by its id; calling Categories here also creates the catalog if no
            // test has done so yet.
            var result = EngineContext.Current.Resolve<IProductServicenorveRia>().SearchProducts(Categories()[0], 0, null, min, max, 0, string.Empty, false, 1,
                specification, new AttributeFilterModelDTO(), manufacturer, (ProductSortingEnum)orderBy, pageIndex, pageSize, subcategories);
            // For example "Lens A,Lens C/2": the names on the requested page only, then the count
            // over all pages.
            return string.Join(",", result.ProductsPagedList.Select(p => p.Name)) + "/" + result.ProductsPagedList.TotalCount;
        }
    }

    /// <summary>
    /// Tests in the "host" collection share one LegacyHostFixture, and xUnit runs them one after
    /// another, which the install and uninstall around each test need.
    /// </summary>
    [Collection("host")]
    public class AjaxFiltersTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.AjaxFilters";
        private const string SettingsPage = "AjaxFilters/FilterSettings";
        private const int NameAsc = (int)ProductSortingEnum.NameAsc;
        private readonly LegacyHostFixture host;
        private readonly LensCatalog catalog;

        /// <summary>
        /// xUnit makes a new instance for every test, so the plugin is installed before each one,
        /// and the catalog exists before any page is requested.
        /// </summary>
        public AjaxFiltersTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
            catalog = host.InApp<LensCatalog>();
            catalog.Categories();
        }

        /// <summary>
        /// Pairs with the install in the constructor, running after every test.
        /// </summary>
        public void Dispose()
        {
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        /// <summary>
        /// Singleline lets the lazy match cross lines and stop at the first &lt;/form&gt;; a page
        /// without the filters form gives an empty string.
        /// </summary>
        private static string Form(string page)
        {
            return Regex.Match(page, "<form class=\"nop-ajax-filters\".*?</form>", RegexOptions.Singleline).Value;
        }

        /// <summary>
        /// The query the filters' form sends with the given boxes checked and the price range.
        /// </summary>
        private static string Query(string form, string from, string to, params string[] checkedLabels)
        {
            // Collects every hidden or plain input with its name and value, as a browser would
            // send them.
            var pairs = Regex.Matches(form, "<input (?:type=\"hidden\" )?name=\"([^\"]+)\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value }).ToList();
            // The form's own price bounds are replaced by the test's from and to values, under the
            // plugin's field names.
            pairs.RemoveAll(p => p[0].EndsWith("SelectedPriceRange.From") || p[0].EndsWith("SelectedPriceRange.To"));
            pairs.Add(new[] { "priceRangeFilterModelnorveRia.SelectedPriceRange.From", from });
            pairs.Add(new[] { "priceRangeFilterModelnorveRia.SelectedPriceRange.To", to });
            // Only checkboxes whose label text is in checkedLabels are sent, each with the value
            // "Checked"; unchecked boxes are left out, as in a browser submit.
            pairs.AddRange(Regex.Matches(form, "<input type=\"checkbox\" name=\"([^\"]+)\" value=\"Checked\"[^>]*/>([^<]+)</label>").Cast<Match>()
                .Where(m => checkedLabels.Contains(m.Groups[2].Value)).Select(m => new[] { m.Groups[1].Value, "Checked" }));
            return string.Join("&", pairs.Select(p => Uri.EscapeDataString(p[0]) + "=" + Uri.EscapeDataString(p[1])));
        }

        private static string Products(string html)
        {
            // Product names in page order, comma-joined, so a result compares with a string such
            // as "Lens A,Lens C".
            return string.Join(",", Regex.Matches(html, "<li class=\"product\" data-productid=\"\\d+\"><a [^>]*>([^<]+)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        private static int State(string json, string name)
        {
            // The [^}]*? keeps the match inside the item's own JSON object; only one digit is
            // read, and int.Parse throws when the name is not found.
            return int.Parse(Regex.Match(json, "\"Name\":\"" + name + "\"[^}]*?\"FilterItemState\":(\\d)").Groups[1].Value);
        }

        /// <summary>
        /// Once installed, the plugin should show as installed and as an active widget, have its
        /// settings page linked in the admin menu and have the default zone stored. Uninstalling
        /// should redirect (302) and remove the setting, the form and the menu link.
        /// </summary>
        [Fact]
        public void PluginListInstallsTheWidgetAndUninstallEmptiesItsZone()
        {
            Assert.Contains("<td class=\"installed\">True</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.Contains("<td class=\"active\">True</td>", Regex.Match(host.Get("Admin/Widget/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.Contains("<a href=\"/" + SettingsPage + "\">Nop Ajax Filters</a>", host.Get("Admin"));
            Assert.Equal("categorydetails_before_product_list", catalog.Setting("nopajaxfilterssettings.widgetzone"));

            Assert.Equal(HttpStatusCode.Found, host.Post("Admin/Plugin/Uninstall", "systemName", SystemName).StatusCode);
            Assert.True(string.IsNullOrEmpty(catalog.Setting("nopajaxfilterssettings.widgetzone")));
            Assert.Empty(Form(host.Get("lenses")));
            Assert.DoesNotContain(SettingsPage, host.Get("Admin"));
        }

        [Fact]
        public void SettingsPageSavesTheFiltersAndTheWidgetZone()
        {
            var page = host.Get(SettingsPage);
            Assert.Contains("<option selected=\"selected\">categorydetails_before_product_list</option>", page);
            Assert.Contains("<label for=\"EnableAttributesFilter\">Attributes filter</label>", page);

            // Saves a new zone with the attributes filter off; the category page then shows the
            // form after the product list and without the attributes block.
            page = host.PostText(SettingsPage, "Widget.WidgetZone", "categorydetails_bottom", "FiltersUIMode", "UseCheckboxes", "EnablePriceRangeFilter", "true",
                "EnableSpecificationsFilter", "true", "EnableAttributesFilter", "false", "EnableManufacturersFilter", "true", "ProductsListPanelSelector", ".products");
            Assert.Contains("<div class=\"notification\">", page);
            Assert.Contains("<option selected=\"selected\">categorydetails_bottom</option>", host.Get(SettingsPage));

            var category = host.Get("lenses");
            Assert.True(category.IndexOf("<form class=\"nop-ajax-filters\"") > category.IndexOf("<ul class=\"products\">"));
            Assert.DoesNotContain("attribute-filter", Form(category));
        }

        [Fact]
        public void CategoryPageShowsTheFilterBlocksInTheWidgetZone()
        {
            // From 50 and to 200 are the lowest and highest current prices in "Lenses" itself:
            // Lens A's open special price 50 and Lens C's 200. Lens B's ended special price is not
            // used, and Lens D is in the subcategory.
            var form = Form(host.Get("lenses"));
            Assert.Contains("name=\"priceRangeFilterModelnorveRia.SelectedPriceRange.From\" value=\"50\"", form);
            Assert.Contains("name=\"priceRangeFilterModelnorveRia.SelectedPriceRange.To\" value=\"200\"", form);
            Assert.Equal(new[] { "Mount", "Weight", "Finish" }, Regex.Matches(form, "<strong>([^<]+)</strong>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains(">M-A</label>", form);
            Assert.Contains(">Silver</label>", form);
            Assert.Contains(">Glassworks</label>", Regex.Match(form, "<fieldset class=\"manufacturer-filter\">.*?</fieldset>", RegexOptions.Singleline).Value);
        }

        [Fact]
        public void FilteredProductsFollowTheFormAndMarkOptionsWithoutProducts()
        {
            var form = Form(host.Get("lenses"));
            // M-A (Lens A and C), Silver (B and C) and Glassworks (B and C) leave only Lens C.
            var html = host.Get("CatalognorveRia/GetFilteredProducts?" + Query(form, "0", "1000", "M-A", "Silver", "Glassworks"));
            Assert.Equal("Lens C", Products(html));

            var specifications = Regex.Match(html, "class=\"specification-filter-model\">(.*?)</script>").Groups[1].Value;
            // As these expectations read the states, 1 marks a checked option, 0 one that still
            // has products under the other filters, and 3 one with none. Light belongs only to
            // Lens A and B, which the other filters exclude, and Lensmaker's only lens is black.
            Assert.Equal(new[] { 1, 0, 3, 0 }, new[] { "M-A", "M-B", "Light", "Heavy" }.Select(n => State(specifications, n)));
            var manufacturers = Regex.Match(html, "class=\"manufacturer-filter-model\">(.*?)</script>").Groups[1].Value;
            Assert.Equal(new[] { 1, 3 }, new[] { "Glassworks", "Lensmaker" }.Select(n => State(manufacturers, n)));

            // Lens A, B and C all fall within 40 to 250, so the total is 3; with the category's
            // page size of 2, the second page holds the one left, Lens B in this order.
            html = host.Get("CatalognorveRia/GetFilteredProducts?" + Query(form, "40", "250") + "&pagingFilteringModel.OrderBy=4&pagingFilteringModel.PageNumber=2");
            Assert.Equal("Lens B", Products(html));
            Assert.Contains("data-totalitems=\"3\"", html);
        }

        [Fact]
        public void FeaturedProductsAreFilteredOnlyWhenTheCatalogIncludesThemInNormalLists()
        {
            // Only Lens C has Heavy. Once it is featured, it is left out while showonsubcategories
            // is on, and comes back when includefeaturedproductsinnormallists is also on; the
            // finally block restores both settings and the flag for later tests.
            var query = "CatalognorveRia/GetFilteredProducts?" + Query(Form(host.Get("lenses")), "0", "1000", "Heavy");
            var settings = host.InApp<ThemeData>();
            catalog.Feature("Lens C", true);
            try
            {
                settings.SetSetting("catalogsettings.showonsubcategories", "true");
                Assert.Equal(string.Empty, Products(host.Get(query)));
                settings.SetSetting("catalogsettings.includefeaturedproductsinnormallists", "true");
                Assert.Equal("Lens C", Products(host.Get(query)));
            }
            finally
            {
                catalog.Feature("Lens C", false);
                settings.SetSetting("catalogsettings.showonsubcategories", "false");
                settings.SetSetting("catalogsettings.includefeaturedproductsinnormallists", "false");
            }
        }

        [Fact]
        public void WidgetPutsTheFilteredProductsAndPagerInPlaceOfThePages()
        {
            var page = host.Get("lenses");
            // Groups 1 and 2 are the class names (without the dot) of the products panel and the
            // pager, and group 3 is the script after the form.
            var widget = Regex.Match(page, "data-products=\"\\.([^\"]+)\" data-pager=\"\\.([^\"]+)\">.*?</form>\\s*<script>(.*?)</script>", RegexOptions.Singleline).Groups;
            Assert.Contains("form.addEventListener(\"submit\"", widget[3].Value);
            var html = host.Get("CatalognorveRia/GetFilteredProducts?" + Query(Form(page), "0", "1000"));
            foreach (var name in new[] { widget[1].Value, widget[2].Value })
            {
                // Each class must appear on the page after the widget's script and also in the
                // filtered response.
                Assert.Contains("class=\"" + name + "\"", page.Substring(page.IndexOf("</script>", page.IndexOf("</form>"))));
                Assert.Contains("class=\"" + name + "\"", html);
            }
            // The pager's href is HTML-encoded, so it is decoded before use; with page size 2,
            // page 2 holds only Lens C.
            var link = Regex.Match(html, "<div class=\"pager\".*?<a href=\"\\?([^\"]+)\">2</a>", RegexOptions.Singleline).Groups[1].Value;
            Assert.Equal("Lens C", Products(host.Get("CatalognorveRia/GetFilteredProducts?" + WebUtility.HtmlDecode(link))));
        }

        [Fact]
        public void DropDownsShownAsSetFilterAsTheCheckboxes()
        {
            // In drop-down mode each select starts with "all". The test picks M-A or Glassworks
            // where a select has it and "all" elsewhere, so the four selects narrow the result to
            // Lens C, as the checkboxes did.
            host.PostText(SettingsPage, "Widget.WidgetZone", "categorydetails_before_product_list", "FiltersUIMode", "UseDropdowns",
                "EnableSpecificationsFilter", "true", "EnableAttributesFilter", "true", "EnableManufacturersFilter", "true");
            var form = Form(host.Get("lenses"));
            Assert.DoesNotContain("type=\"checkbox\"", form);
            var selects = Regex.Matches(form, "<select name=\"([^\"]+)\"><option value=\"all\">All</option>(.*?)</select>").Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, Regex.Match(m.Groups[2].Value, "value=\"(\\d+)\">(?:M-A|Glassworks)<").Groups[1].Value })
                .Select(p => Uri.EscapeDataString(p[0]) + "=" + (p[1] == string.Empty ? "all" : p[1])).ToList();
            Assert.Equal(4, selects.Count);
            Assert.Equal("Lens C", Products(host.Get("CatalognorveRia/GetFilteredProducts?" + Query(form, "0", "1000") + "&" + string.Join("&", selects))));
        }

        [Fact]
        public void SavingSubcategoriesOnListsTheirManufacturersAtOnce()
        {
            // Zoomworks makes only Lens D, which is in the subcategory, so it should be listed
            // once subcategories are included, right after saving.
            Assert.DoesNotContain("Zoomworks", Form(host.Get("lenses")));
            host.PostText(SettingsPage, "Widget.WidgetZone", "categorydetails_before_product_list", "EnableManufacturersFilter", "true", "IncludeProductsFromSubcategories", "true");
            Assert.Contains(">Zoomworks</label>", Form(host.Get("lenses")));
        }

        [Fact]
        public void StoresOwnFiltersHiddenWhileThePluginsAreOn()
        {
            // The store's own price and specification filters are hidden while the plugin is
            // installed. After uninstall they show again, with " - 100" taken from the category's
            // PriceRanges.
            var page = host.Get("lenses");
            Assert.DoesNotContain("<div class=\"price-range-filter\">", page);
            Assert.DoesNotContain("<div class=\"specification-filter\">", page);

            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            page = host.Get("lenses");
            Assert.Contains("<div class=\"price-range-filter\"> <span> - 100</span>", page);
            Assert.Contains("<span>Mount: M-A</span>", page);
        }

        [Fact]
        public void PriceRangeTakesOpenSpecialPrices()
        {
            // Lens A's special price 50 has no end and counts, so it falls in 40 to 60; Lens B's
            // special price 30 has ended, so its 80 falls in 70 to 90.
            Assert.Equal("Lens A/1", catalog.Search(40, 60, null, null, NameAsc, 0, 10, false));
            Assert.Equal("Lens B/1", catalog.Search(70, 90, null, null, NameAsc, 0, 10, false));
        }

        [Fact]
        public void OptionsOfOneAttributeWidenAndAttributesAndManufacturersNarrow()
        {
            // Options of one attribute widen (M-A or M-B), while a second attribute (Light) or a
            // manufacturer narrows; Lens D is missing because subcategories are off.
            Assert.Equal("Lens A,Lens C/2", catalog.Search(null, null, "M-A", null, NameAsc, 0, 10, false));
            Assert.Equal("Lens A,Lens B,Lens C/3", catalog.Search(null, null, "M-A,M-B", null, NameAsc, 0, 10, false));
            Assert.Equal("Lens A,Lens B/2", catalog.Search(null, null, "M-A,M-B,Light", null, NameAsc, 0, 10, false));
            Assert.Equal("Lens C/1", catalog.Search(null, null, "M-A", "Glassworks", NameAsc, 0, 10, false));
            Assert.Equal("Lens A,Lens B,Lens C/3", catalog.Search(null, null, null, "Glassworks,Lensmaker", NameAsc, 0, 10, false));
        }

        [Fact]
        public void PagesAndSortsTheResult()
        {
            // Page index 1 with size 2 in name order is the third lens, with the total still 3.
            // The price order B, A, C follows the prices 80, 100 and 200, not Lens A's special
            // price of 50.
            Assert.Equal("Lens C/3", catalog.Search(null, null, null, null, NameAsc, 1, 2, false));
            Assert.Equal("Lens C,Lens B,Lens A/3", catalog.Search(null, null, null, null, (int)ProductSortingEnum.NameDesc, 0, 10, false));
            Assert.Equal("Lens B,Lens A,Lens C/3", catalog.Search(null, null, null, null, (int)ProductSortingEnum.PriceAsc, 0, 10, false));
        }

        [Fact]
        public void SubcategoriesOnlyWhenAsked()
        {
            // With subcategories included, Lens D joins the result, so M-B then matches Lens B and
            // Lens D.
            Assert.Equal("Lens A,Lens B,Lens C,Lens D/4", catalog.Search(null, null, null, null, NameAsc, 0, 10, true));
            Assert.Equal("Lens B,Lens D/2", catalog.Search(null, null, "M-B", null, NameAsc, 0, 10, true));
        }
    }
}
