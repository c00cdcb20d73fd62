/*
 * Covers the quick tabs plugin on the shared host. It checks the admin pages for tabs and their
 * locales, the grids that link tabs to categories, manufacturers and products, the product page's
 * tab strip, and the reviews and topic endpoints. The constructor installs the plugin, and each
 * tab made through CreateTab records its id so Dispose can delete it before uninstalling. Grid
 * posts to the ProductTabAdmin actions, which answer with JSON, and Ids pulls the row ids out of
 * that JSON in order. StoreChanges runs in the web application's domain to insert specification
 * rows and to change the acting customer's roles and the anonymous review setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Xunit;

namespace ObneRia.Legacy.Tests
{
    /// <summary>Store data changed in the web application's domain.</summary>
    public class StoreChanges : MarshalByRefObject
    {
        /// <summary>
        /// Inserts the attribute, then its option, then the product link. Each later row uses the
        /// Id read after the previous Insert, so the chain depends on the repository filling in ids
        /// on insert.
        /// </summary>
        public void AddSpecification(int productId, string name, string value)
        {
            var attribute = new SpecificationAttribute { Name = name };
            EngineContext.Current.Resolve<IRepository<SpecificationAttribute>>().Insert(attribute);
            var option = new SpecificationAttributeOption { SpecificationAttributeId = attribute.Id, Name = value };
            EngineContext.Current.Resolve<IRepository<SpecificationAttributeOption>>().Insert(option);
            EngineContext.Current.Resolve<IRepository<ProductSpecificationAttribute>>().Insert(
                new ProductSpecificationAttribute { ProductId = productId, SpecificationAttributeOptionId = option.Id });
        }

        /// <summary>The customer every request acts as is made a guest (or not), anonymous reviews allowed (or not).</summary>
        public void ActAsGuest(bool guest, bool anonymousReviews)
        {
            // Takes the first active customer and replaces its whole role list: just an active
            // "Guests" role, or no roles at all. The review setting is written as a bool.
            var customer = EngineContext.Current.Resolve<IRepository<Customer>>().Table.First(c => c.Active);
            customer.CustomerRoles = guest ? new List<CustomerRole> { new CustomerRole { SystemName = "Guests", Active = true } } : new List<CustomerRole>();
            EngineContext.Current.Resolve<ISettingService>().SetSetting("catalogsettings.allowanonymoususerstoreviewproduct", anonymousReviews);
        }
    }

    [Collection("host")]
    public class QuickTabsTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.NopQuickTabs";
        private const string Grids = "Admin/ProductTabAdmin/";
        private const string Product = "contoso-notebook-14";
        private readonly LegacyHostFixture host;
        /// <summary>
        /// Ids of the tabs this test created, deleted in Dispose.
        /// </summary>
        private readonly List<int> tabs = new List<int>();

        public QuickTabsTests(LegacyHostFixture host)
        {
            this.host = host;
            host.Post("Admin/Plugin/Install", "systemName", SystemName);
        }

        public void Dispose()
        {
            // Tabs are deleted before the uninstall, while the delete action is still served.
            foreach (var id in tabs)
            {
                host.Post("Admin/TabAdmin/Delete/" + id);
            }
            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
        }

        private void Settings(bool description, bool specifications, bool reviews, bool integration, bool ajax)
        {
            // All five switches are always posted together, so each call sets the full state.
            host.Post("admin/ObneRiaQuickTabs/Setting", "EnableProductFullDescriptionTab", description.ToString(), "EnableProductSpecificationsTab", specifications.ToString(),
                "EnableProductReviewsTab", reviews.ToString(), "EnableAutomaticIntegration", integration.ToString(), "EnableAjax", ajax.ToString());
        }

        private int CreateTab(string name, string description)
        {
            // "save-continue" makes the create answer redirect to the new tab's edit page. The id
            // is the last path segment of Location, for example ".../Edit/7" gives 7.
            var response = host.Post("Admin/TabAdmin/Create", "SystemName", name, "DisplayName", name, "Description", description, "save", "save-continue");
            var id = int.Parse(response.Headers.Location.ToString().Split('/').Last());
            tabs.Add(id);
            return id;
        }

        private string Grid(string action, params string[] pairs)
        {
            return host.PostText(Grids + action, pairs);
        }

        private static int[] Ids(string json)
        {
            // The quote before Id keeps keys such as TabId and CategoryId out. For example,
            // [{"Id":3,"TabId":7},{"Id":9}] gives [3, 9].
            return Regex.Matches(json, "\"Id\":(\\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        /// <summary>The tab strip's headers in their order.</summary>
        private static string Headers(string page)
        {
            // The titles are joined with commas, and a page without a strip gives an empty string.
            return string.Join(",", Regex.Matches(page, "<li><a href=\"#quick-tab-[^\"]*\">([^<]*)</a></li>").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void PluginListInstallsAndUninstallsAndTheMenuReachesTheAdminPages()
        {
            var admin = host.Get("Admin");
            Assert.Contains("<h1>Tabs</h1>", host.Get("Admin/ObneRiaQuickTabs/List"));
            Assert.Contains("<h1>Tabs in products</h1>", host.Get("admin/obneriaquicktabs/ProductTabs/List"));
            Assert.Contains("name=\"EnableAjax\"", host.Get("admin/ObneRiaQuickTabs/Setting"));
            Assert.Contains("<a href=\"/Admin/ObneRiaQuickTabs/List\">Tabs</a>", admin);
            // With no custom tabs, the strip holds only the three built-in tabs.
            Assert.Equal("Overview,Specifications,Reviews", Headers(host.Get(Product)));

            host.Post("Admin/Plugin/Uninstall", "systemName", SystemName);
            Assert.Contains("<td class=\"installed\">False</td>", Regex.Match(host.Get("Admin/Plugin/List"), "<tr data-systemname=\"" + SystemName + "\".*?</tr>", RegexOptions.Singleline).Value);
            Assert.DoesNotContain("ObneRiaQuickTabs", host.Get("Admin"));
            var page = host.Get(Product);
            // After uninstall the product page falls back to the plain full description with no
            // tab strip.
            Assert.True(!page.Contains("quick-tabs") && page.Contains("<div class=\"full-description\">"));
        }

        [Fact]
        public void TabsAreCreatedWithLocalesEditedAndDeleted()
        {
            Assert.Contains("The system name is required.", host.PostText("Admin/TabAdmin/Create", "SystemName", "", "save", "save"));

            var id = CreateTab("care", "<p>Keep &amp; dry</p>");
            // Locale fields are indexed as Locales[0] and carry their own LanguageId, display name
            // and description.
            host.Post("Admin/TabAdmin/Edit", "Id", id.ToString(), "SystemName", "care-tips", "DisplayName", "Care", "Description", "<p>Keep dry</p>",
                "Locales[0].LanguageId", "1", "Locales[0].DisplayName", "Pflege", "Locales[0].Description", "Trocken", "save", "save");
            var edit = host.Get("Admin/TabAdmin/Edit/" + id);
            Assert.Contains("value=\"care-tips\"", edit);
            Assert.Contains("name=\"Locales[0].DisplayName\" type=\"text\" value=\"Pflege\"", edit);
            Assert.Contains("Trocken</textarea>", edit);
            Assert.Contains("<td>care-tips</td>", host.Get("Admin/ObneRiaQuickTabs/List"));

            Assert.Equal(HttpStatusCode.Found, host.Post("Admin/TabAdmin/Delete/" + id).StatusCode);
            Assert.DoesNotContain("<td>care-tips</td>", host.Get("Admin/ObneRiaQuickTabs/List"));
            // A second delete of the same id is still answered with a redirect to the tab list.
            Assert.Equal("/Admin/TabAdmin/List", host.Post("Admin/TabAdmin/Delete/" + id).Headers.Location.ToString());
        }

        [Fact]
        public void TabCategoriesGridInsertsUpdatesAndDeletesByTheCategoryId()
        {
            var tab = CreateTab("categories", "x").ToString();
            Grid("TabCategoryInsert", "TabId", tab, "CategoryId", "2", "DisplayOrder", "3");
            var list = Grid("TabCategoryInsert", "TabId", tab, "CategoryId", "4", "DisplayOrder", "1");
            Assert.Matches("\"Category\":\"Electronics\",\"TabId\":\\d+,\"CategoryId\":4.*\"Category\":\"Computers \\\\u003e\\\\u003e Notebooks\"", list);

            var ids = Ids(list);
            // The posted Category name is not what the answer shows: the row is named after
            // CategoryId 5, which gives "Electronics >> Cameras".
            list = Grid("TabCategoryUpdate", "Id", ids[1].ToString(), "TabId", tab, "Category", "Computers >> Notebooks", "CategoryId", "5", "DisplayOrder", "0");
            Assert.Matches("\"Category\":\"Electronics \\\\u003e\\\\u003e Cameras\",\"TabId\":\\d+,\"CategoryId\":5,\"DisplayOrder\":0", list);

            list = Grid("TabCategoryDelete", "id", ids[0].ToString());
            // Deleting the first row leaves only the updated one.
            Assert.Equal(new[] { ids[1] }, Ids(list));
        }

        [Fact]
        public void TabManufacturersGridInsertsUpdatesAndDeletesByTheManufacturerId()
        {
            var tab = CreateTab("manufacturers", "x").ToString();
            var list = Grid("TabManufacturerInsert", "TabId", tab, "ManufacturerId", "2", "DisplayOrder", "0");
            var id = Ids(list).Single().ToString();
            // The posted name Fabrikam is not used: the answer shows Contoso, taken from
            // ManufacturerId 1.
            list = Grid("TabManufacturerUpdate", "Id", id, "Manufacturer", "Fabrikam", "ManufacturerId", "1", "DisplayOrder", "4");
            Assert.Contains("\"Manufacturer\":\"Contoso\",\"TabId\":" + tab + ",\"ManufacturerId\":1,\"DisplayOrder\":4", list);
            Assert.Empty(Ids(Grid("TabManufacturerDelete", "id", id)));
        }

        [Fact]
        public void TabProductsAreAddedByThePopupsSearchAndEditedInTheirGrid()
        {
            var tab = CreateTab("products", "x").ToString();
            var popup = host.Get(Grids + "TabAddProductPopup?tabId=" + tab + "&btnId=refresh&formId=");
            Assert.Contains("<input type=\"hidden\" name=\"TabId\" value=\"" + tab + "\" />", popup);
            // Child categories are listed with a "--" prefix in the popup's category filter.
            Assert.Contains("<option value=\"2\">--Notebooks</option>", popup);
            Assert.Equal(new[] { 4, 5 }, Ids(Grid("TabAddProductPopupList", "SearchProductName", "camera", "SearchCategoryId", "0", "SearchManufacturerId", "0")));
            // Category 2 gives products 1 and 2, while the "camera" name search gives 4 and 5.
            Assert.Equal(new[] { 1, 2 }, Ids(Grid("TabAddProductPopupList", "SearchCategoryId", "2")));

            // Saving the popup returns a script that clicks the button named by btnId, so the
            // opener's grid is refreshed.
            Assert.Contains("getElementById('refresh').click()", host.PostText(Grids + "TabAddProductPopup", "TabId", tab, "btnId", "refresh", "formId", "", "SelectedProductIds", "4", "SelectedProductIds", "5", "save", "save"));
            // Posting product 4 again adds no second row: the list keeps exactly two links, as the
            // delete step below shows.
            host.Post(Grids + "TabAddProductPopup", "TabId", tab, "SelectedProductIds", "4", "save", "save");
            var list = Grid("TabProductTabsList", "tabId", tab);
            Assert.Matches("\"ProductId\":4,.*\"ProductName\":\"Fabrikam Camera X\".*\"ProductId\":5,", list);

            var ids = Ids(list);
            // Display order -1 moves the second link ahead of the first.
            list = Grid("TabProductTabsUpdate", "Id", ids[1].ToString(), "DisplayOrder1", "-1");
            Assert.Equal(new[] { ids[1], ids[0] }, Ids(list));
            Assert.Equal(new[] { ids[0] }, Ids(Grid("TabProductTabsDelete", "id", ids[1].ToString())));
        }

        [Fact]
        public void ProductTabsAreAddedByThePopupAndEditedInTheirGrid()
        {
            var tab = CreateTab("of-a-product", "x");
            Assert.Contains("<td>Contoso Notebook 16</td>", host.Get("admin/obneriaquicktabs/ProductTabs/List"));
            Assert.Equal(new[] { 3 }, Ids(Grid("ProductList", "SearchCategoryId", "3", "SearchProductName", "")));
            Assert.Contains("value=\"" + tab + "\"", host.Get(Grids + "ProductTabAddPopup?productId=3&btnId=refresh"));

            // The same tab id is posted twice but creates one link, which the Single below checks.
            host.Post(Grids + "ProductTabAddPopup", "ProductId", "3", "btnId", "refresh", "SelectedTabIds", tab.ToString(), "SelectedTabIds", tab.ToString(), "save", "save");
            var list = Grid("ProductTabsList", "productId", "3");
            // The list names the tab by its system name, and a new link starts at display order 1.
            Assert.Contains("\"ProductId\":3,\"TabId\":0,\"DisplayOrder1\":1,\"TabSystemName\":\"of-a-product\"", list);
            var id = Ids(list).Single().ToString();
            Assert.Contains("\"DisplayOrder1\":6", Grid("ProductTabsUpdate", "Id", id, "DisplayOrder1", "6"));
            Assert.Empty(Ids(Grid("ProductTabsDelete", "id", id)));
        }

        [Fact]
        public void ProductPageShowsTheTabsContentsAndSpecifications()
        {
            var tab = CreateTab("warranty", "<p>Two years</p>").ToString();
            Grid("TabCategoryInsert", "TabId", tab, "CategoryId", "2", "DisplayOrder", "0");
            host.InApp<StoreChanges>().AddSpecification(1, "Screen", "14 inch");

            var page = host.Get(Product);
            // The tab linked to category 2 appears after the built-in tabs, and the specification
            // inserted above shows in the Specifications tab.
            Assert.Equal("Overview,Specifications,Reviews,warranty", Headers(page));
            Assert.Contains("<div class=\"quick-tab\" id=\"quick-tab-" + tab + "\"><p>Two years</p></div>", page);
            Assert.Contains("<td class=\"name\">Screen</td><td class=\"value\">14 inch</td>", page);
            Assert.Contains("<p>A light 14 inch notebook with a long battery life.</p>", page);

            Settings(true, true, true, true, true);
            // With Ajax on, the tab body is replaced by an empty placeholder whose data-url serves
            // the tab's HTML.
            Assert.Contains("data-url=\"/ProductTab/ProductTab/" + tab + "\"></div>", host.Get(Product));
            Assert.Contains("<p>Two years</p>", host.Get("ProductTab/ProductTab/" + tab));
        }

        [Fact]
        public void ReviewsTabShowsAndAddsReviewsAndRefusesAGuestWhereTheSettingSays()
        {
            // The posted rating of 9 shows on the page as data-rating 5.
            var added = host.PostText("ProductTab/ProductReviewsTabAddNew/2", "AddProductReview.Title", "Solid", "AddProductReview.ReviewText", "Works well", "AddProductReview.Rating", "9");
            Assert.Contains("The review has been added.", added);
            Assert.Contains("<div class=\"review\" data-rating=\"5\"><strong>Solid</strong>", host.Get("contoso-notebook-16"));

            var changes = host.InApp<StoreChanges>();
            try
            {
                changes.ActAsGuest(true, false);
                var refused = host.PostText("ProductTab/ProductReviewsTabAddNew/2", "AddProductReview.Title", "Guest", "AddProductReview.ReviewText", "Hi", "AddProductReview.Rating", "3");
                // As a guest with anonymous reviews off, the review is refused and does not appear
                // in the answer.
                Assert.Contains("Only registered customers can write reviews.", refused);
                Assert.DoesNotContain("<strong>Guest</strong>", refused);

                changes.ActAsGuest(true, true);
                Assert.Contains("<strong>Guest</strong>", host.PostText("ProductTab/ProductReviewsTabAddNew/2", "AddProductReview.Title", "Guest", "AddProductReview.ReviewText", "Hi", "AddProductReview.Rating", "3"));
            }
            finally
            {
                // Restores a customer with no roles and anonymous reviews off, whatever the test
                // reached.
                changes.ActAsGuest(false, false);
            }
        }

        [Fact]
        public void TopicBodyIsServedAsATab()
        {
            Assert.Equal("<p>The sample store sells computers and cameras.</p>", host.Get("ProductTab/TopicBlock?systemName=aboutus"));
            // An unknown topic still answers with success and an empty body, since Get would throw
            // otherwise.
            Assert.Equal(string.Empty, host.Get("ProductTab/TopicBlock?systemName=missing"));
        }

        [Fact]
        public void TabStripHasTheProductsThenCategoriesThenManufacturersTabsOnceInDisplayOrder()
        {
            int own = CreateTab("own", "a"), category = CreateTab("category", "b"), manufacturer = CreateTab("manufacturer", "c"), both = CreateTab("both", "d"), other = CreateTab("other", "e");
            host.Post(Grids + "ProductTabAddPopup", "ProductId", "1", "SelectedTabIds", own.ToString(), "SelectedTabIds", both.ToString(), "save", "save");
            var links = Ids(Grid("ProductTabsList", "productId", "1"));
            // Gives the first and second product links display orders 3 and 5.
            Grid("ProductTabsUpdate", "Id", links[0].ToString(), "DisplayOrder1", "3");
            Grid("ProductTabsUpdate", "Id", links[1].ToString(), "DisplayOrder1", "5");
            Grid("TabCategoryInsert", "TabId", category.ToString(), "CategoryId", "2", "DisplayOrder", "1");
            Grid("TabCategoryInsert", "TabId", both.ToString(), "CategoryId", "2", "DisplayOrder", "0");
            Grid("TabManufacturerInsert", "TabId", manufacturer.ToString(), "ManufacturerId", "1", "DisplayOrder", "2");
            Grid("TabManufacturerInsert", "TabId", both.ToString(), "ManufacturerId", "1", "DisplayOrder", "0");
            Grid("TabManufacturerInsert", "TabId", other.ToString(), "ManufacturerId", "2", "DisplayOrder", "0");

            // "both" appears once although it is linked by product, category and manufacturer.
            // "other", linked only to manufacturer 2, appears on neither page.
            Assert.Equal("Overview,Specifications,Reviews,category,manufacturer,own,both", Headers(host.Get(Product)));
            // On this product, "both" (order 0) comes before "category" (1) and "manufacturer"
            // (2), and the product-linked "own" does not appear.
            Assert.Equal("Overview,Specifications,Reviews,both,category,manufacturer", Headers(host.Get("contoso-notebook-16")));
        }

        [Fact]
        public void SettingsSwitchTheBuiltInTabsAndTheIntegrationAtOnce()
        {
            CreateTab("only", "x");
            Settings(false, false, false, true, false);
            // With every built-in tab off and integration on, the strip has no headers, yet its
            // container is still rendered.
            Assert.Equal(string.Empty, Headers(host.Get(Product)));
            Assert.Contains("<div class=\"quick-tabs", host.Get(Product));

            Settings(true, false, true, false, false);
            var page = host.Get(Product);
            // With integration off, the page drops the strip and renders the full description,
            // even though two built-in tabs are switched on.
            Assert.DoesNotContain("quick-tabs", page);
            Assert.Contains("<div class=\"full-description\">", page);
            var settings = host.Get("admin/ObneRiaQuickTabs/Setting");
            Assert.Contains("checked=\"checked\" id=\"EnableProductReviewsTab\"", settings);
            Assert.DoesNotContain("checked=\"checked\" id=\"EnableAutomaticIntegration\"", settings);
        }
    }
}
