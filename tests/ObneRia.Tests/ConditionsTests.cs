/*
 * Exercises the conditions feature end to end against one shared host: the condition service's
 * storage, lookup and copying, the installer, the checker that evaluates a condition against a set
 * of entities, the product matcher, price figures, the admin editor and dropdown endpoints, the
 * override popups and grids, and an example program. Tests build data through a few private
 * helpers. `NewCondition` creates a condition and optionally links it to a carousel entity. It
 * then adds a default group and any statement groups. `Product` inserts a priced product,
 * optionally in a category. Admin endpoints are driven by posting form fields or JSON through the
 * host and checking the returned HTML or JSON text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Data;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Domain.Enums;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>
    /// Every test here runs on the same `HostFixture` and database, and xUnit does not run tests of
    /// one collection in parallel, so rows left by one test are visible to the next.
    /// </summary>
    [Collection("host")]
    public class ConditionsTests
    {
        /// <summary>
        /// Entity type used for every entity link, override grid and popup in these tests.
        /// </summary>
        private const EntityType Carousel = EntityType.Nop_Plugins_JCarousel;
        private readonly HostFixture _host;

        public ConditionsTests(HostFixture host) => _host = host;

        /// <summary>
        /// Resolved from the host on each access rather than stored.
        /// </summary>
        private IConditionService Conditions => _host.Resolve<IConditionService>();

        /// <summary>
        /// Builds an unsaved statement. An enum property is stored as its int, and the value as an
        /// invariant-culture string, so `S(..., 40)` gives `"40"` on any machine locale.
        /// </summary>
        private static ConditionStatement S(ConditionType type, object property, OperatorType op, object value) =>
            new() { ConditionType = type, ConditionProperty = Convert.ToInt32(property), OperatorType = op, Value = Convert.ToString(value, CultureInfo.InvariantCulture) };

        /// <summary>A condition linked to the entity (none for 0), with a default group when a default value is given.</summary>
        private async Task<Condition> NewCondition(int entityId, string defaultValue, params ConditionStatement[][] groups)
        {
            var service = Conditions;
            var condition = await service.CreateConditionAsync(new Condition { Name = "Condition " + entityId, Active = true });
            // Entity id 0 means the condition is left unlinked, which the checker and matcher
            // tests use.
            if (entityId != 0)
                await _host.Resolve<IEntityConditionService>().InsertEntityConditionAsync(new EntityCondition { ConditionId = condition.Id, EntityType = Carousel, EntityId = entityId });
            // The default group is put in front, so it is created before the statement groups. It
            // holds a single `Default` statement whose value is the given default ("Pass" or
            // "Fail"). A null default adds no default group.
            if (defaultValue != null)
                groups = groups.Prepend(new[] { S(ConditionType.Default, 0, OperatorType.EqualTo, defaultValue) }).ToArray();
            // Each inner array becomes one group. An empty array still creates a group with no
            // statements.
            foreach (var statements in groups)
            {
                var group = new ConditionGroup();
                await service.CreateConditionGroupAsync(condition, group);
                foreach (var statement in statements)
                    await service.CreateConditionStatementAsync(group, statement);
            }
            return condition;
        }

        private Product Product(string name, decimal price, int categoryId = 0, Action<Product> change = null)
        {
            var product = _host.InsertProduct(name, p => { p.Price = price; change?.Invoke(p); });
            // Category id 0 means no category mapping is inserted.
            if (categoryId != 0)
                _host.Insert(new ProductCategory { ProductId = product.Id, CategoryId = categoryId });
            return product;
        }

        /// <summary>
        /// `First` throws when no category has that name, so a missing sample category stops the
        /// test with an exception rather than an assertion failure.
        /// </summary>
        private int CategoryId(string name) => _host.Resolve<IRepository<Category>>().Table.First(c => c.Name == name).Id;

        private int RoleId(string systemName) => _host.Resolve<IRepository<CustomerRole>>().Table.First(r => r.SystemName == systemName).Id;

        /// <summary>
        /// Posts form fields and blocks on the response body, returning it as text for string
        /// assertions.
        /// </summary>
        private string PostText(string url, params (string, string)[] form) => _host.Post(url, form).Content.ReadAsStringAsync().Result;

        [Fact]
        public async Task Condition_service_finds_by_entity_copies_all_parts_and_sees_new_links_past_its_cache()
        {
            // Links a condition to entity 9701 with a "Pass" default group and one category group,
            // and adds an override for product 1, so a copy has all three parts to carry over.
            var condition = await NewCondition(9701, "Pass", new[] { S(ConditionType.Category, CategoryConditionProperty.Name, OperatorType.EqualTo, 5) });
            await Conditions.CreateUpdateProductOverrideAsync(condition.Id, 1);
            Assert.Equal(condition.Id, (await Conditions.GetConditionByEntityTypeAndEntityIdAsync(Carousel, 9701)).Id);
            Assert.Null(await Conditions.GetConditionByEntityTypeAndEntityIdAsync(Carousel, 9702));

            condition.Active = false;
            await Conditions.UpdateConditionAsync(condition);
            await Conditions.CopyConditionAsync(Carousel, 9701, 9702);

            // With the extra flag set, the lookup of the original entity is expected to give null
            // now that its condition is inactive.
            Assert.Null(await Conditions.GetConditionByEntityTypeAndEntityIdAsync(Carousel, 9701, true));
            var copy = await Conditions.GetConditionByEntityTypeAndEntityIdAsync(Carousel, 9702);
            Assert.NotEqual(condition.Id, copy.Id);
            Assert.False(copy.Active);
            var defaultGroup = await Conditions.GetDefaultConditionGroupByConditionAsync(copy.Id);
            Assert.Equal("Pass", (await Conditions.GetConditionStatementsByConditionGroupAsync(defaultGroup.Id)).Single().Value);
            // The copy must have exactly one non-default group, the category one.
            var other = (await Conditions.GetConditionGroupsByConditionAsync(copy.Id)).Single(g => g.Id != defaultGroup.Id);
            Assert.Equal(ConditionType.Category, (await Conditions.GetConditionStatementsByConditionGroupAsync(other.Id)).Single().ConditionType);
            // The product override is expected on the copy with the same product id 1.
            Assert.Equal(1, (await Conditions.GetProductOverridesByConditionIdAsync(copy.Id)).Single().ProductId);
        }

        [Fact]
        public async Task Install_of_an_entity_type_drops_old_links_and_uninstall_deletes_its_conditions_with_their_groups()
        {
            var kept = await NewCondition(9711, "Pass");
            var installer = _host.Resolve<IConditionsInstallerService>();
            // Installing the entity type is expected to remove the entity link while keeping the
            // condition row itself.
            await installer.InstallConditionsForEntityAsync(Carousel);
            Assert.Null(await Conditions.GetConditionByEntityTypeAndEntityIdAsync(Carousel, 9711));
            Assert.NotNull(await Conditions.GetConditionByIdAsync(kept.Id));

            var removed = await NewCondition(9712, "Pass");
            // Uninstalling is expected to delete the linked condition, its groups and every
            // carousel link.
            await installer.UnInstallConditionsForEntityAsync(Carousel);

            Assert.Null(await Conditions.GetConditionByIdAsync(removed.Id));
            Assert.Empty(await Conditions.GetConditionGroupsByConditionAsync(removed.Id));
            Assert.Empty(await _host.Resolve<IEntityConditionService>().GetAllConditionsByEntityTypeAsync(Carousel));
        }

        [Fact]
        public async Task Checker_ors_groups_ands_statements_lets_an_exclude_override_win_and_passes_on_a_default_pass()
        {
            var notebooks = CategoryId("Notebooks");
            var product = Product("Checked notebook", 50, notebooks);
            var customer = _host.Insert(new Customer { Email = "buyer@shop.example", Active = true, CreatedOnUtc = DateTime.UtcNow });
            _host.Insert(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = RoleId("Registered") });
            var entities = new List<BaseEntity> { customer, product };
            var checker = _host.Resolve<IConditionChecker>();
            // The product's price is 50, which is not below 40, so this group fails whatever the
            // e-mail statement gives.
            var failing = new[] { S(ConditionType.Customer, CustomerConditionProperty.Email, OperatorType.Contains, "SHOP"), S(ConditionType.Product, ProductConditionProperty.MinPrice, OperatorType.LessThan, 40) };
            // Both statements hold: the product is in Notebooks and the customer has the
            // Registered role.
            var passing = new[] { S(ConditionType.Product, ProductConditionProperty.Category, OperatorType.EqualTo, notebooks), S(ConditionType.Customer, CustomerConditionProperty.IsInRole, OperatorType.EqualTo, RoleId("Registered")) };

            // Only the failing group plus a "Fail" default, so the result is false.
            Assert.False(await checker.CheckAsync(await NewCondition(0, "Fail", failing), entities));
            // No default group; one failing and one passing group. The expected true shows that
            // groups are ORed, while each group's statements are ANDed.
            var either = await NewCondition(0, null, failing, passing);
            Assert.True(await checker.CheckAsync(either, entities));
            // A "Pass" default makes the condition pass even though its only other group fails.
            Assert.True(await checker.CheckAsync(await NewCondition(0, "Pass", failing), entities));

            // The customer override and the product Exclude override are both attached to the
            // condition that passed above. The false result shows that the exclude wins over both
            // the passing group and the customer override.
            await Conditions.CreateUpdateCustomerOverrideAsync(either.Id, customer.Id);
            await Conditions.InsertProductOverrideAsync(new ProductOverride { ConditionId = either.Id, ProductId = product.Id, ProductState = OverrideState.Exclude });
            Assert.False(await checker.CheckAsync(either, entities));
        }

        [Theory]
        [InlineData(ConditionType.Customer, (int)CustomerConditionProperty.Email, OperatorType.DoesNotContain, "shop", false)]
        [InlineData(ConditionType.Customer, (int)CustomerConditionProperty.IsLoggedIn, OperatorType.EqualTo, "True", true)]
        [InlineData(ConditionType.Product, (int)ProductConditionProperty.MinPrice, OperatorType.GreaterThanOrEqualTo, "50", true)]
        [InlineData(ConditionType.Product, (int)ProductConditionProperty.ProductAgeHours, OperatorType.LessThan, "1", true)]
        [InlineData(ConditionType.Product, (int)ProductConditionProperty.Category, OperatorType.NotEqualTo, "Notebooks", false)]
        [InlineData(ConditionType.Category, (int)CategoryConditionProperty.Name, OperatorType.NotEqualTo, "Notebooks", false)]
        [InlineData(ConditionType.ProductSpecification, 1, OperatorType.EqualTo, "77", true)]
        [InlineData(ConditionType.ProductSpecification, 1, OperatorType.NotEqualTo, "77", false)]
        public async Task Checker_applies_each_operator_family_to_its_property(ConditionType type, int property, OperatorType op, string value, bool expected)
        {
            var notebooks = CategoryId("Notebooks");
            // InlineData needs constants, so the word "Notebooks" stands in for the category id,
            // which is only known at run time and is swapped in here.
            value = value == "Notebooks" ? notebooks.ToString() : value;
            var product = Product("Operator notebook", 50, notebooks);
            var customer = _host.Insert(new Customer { Email = "operator@shop.example", Active = true });
            var category = _host.Resolve<IRepository<Category>>().Table.First(c => c.Id == notebooks);
            // Gives the product specification option 77, which the two `ProductSpecification` rows
            // test as equal and not equal.
            _host.Insert(new ProductSpecificationAttribute { ProductId = product.Id, SpecificationAttributeOptionId = 77 });

            var condition = await NewCondition(0, null, new[] { S(type, property, op, value) });

            // All four entity kinds are passed together, so each statement type finds its entity
            // in the list. The product age case expects true because the product was created
            // moments before.
            Assert.Equal(expected, await _host.Resolve<IConditionChecker>().CheckAsync(condition, new List<BaseEntity> { customer, product, category, new ObneRia.Nop.Conditions.Domain.FakeEntity.ProductSpecification(product) }));
        }

        [Fact]
        public async Task Products_matching_a_condition_follow_its_groups_and_overrides()
        {
            var cameras = CategoryId("Cameras");
            var cheap = Product("Match cheap", 50, cameras);
            // Price 150 against old price 200 is a 25% difference, (200 - 150) / 200, which meets
            // the third group's `>= 25` together with the Cameras category.
            var dear = Product("Match dear", 150, cameras, p => p.OldPrice = 200);
            // Matches the second group: shipping enabled and price 30, which is below 31.
            var shipped = Product("Match shipped", 30, CategoryId("Desktops"), p => p.IsShipEnabled = true);
            // Matches no group; it is expected only through the include override added below.
            var included = Product("Match included", 10);
            // Vendor id 98765 contains "8765" and does not contain "1234", so the fourth group
            // matches.
            var vendored = Product("Match vendored", 500, change: p => p.VendorId = 98765);
            var condition = await NewCondition(0, "Fail",
                new[] { S(ConditionType.Product, ProductConditionProperty.Category, OperatorType.EqualTo, cameras), S(ConditionType.Product, ProductConditionProperty.Name, OperatorType.EqualTo, 1), S(ConditionType.Product, ProductConditionProperty.MinPrice, OperatorType.LessThan, 100) },
                new[] { S(ConditionType.Product, ProductConditionProperty.ShippingEnabled, OperatorType.EqualTo, "True"), S(ConditionType.Product, ProductConditionProperty.MinPrice, OperatorType.LessThan, 31) },
                new[] { S(ConditionType.Product, ProductConditionProperty.PriceDifferencePercentage, OperatorType.GreaterThanOrEqualTo, 25), S(ConditionType.Product, ProductConditionProperty.Category, OperatorType.EqualTo, cameras) },
                new[] { S(ConditionType.Product, ProductConditionProperty.Vendor, OperatorType.Contains, "8765"), S(ConditionType.Product, ProductConditionProperty.Vendor, OperatorType.DoesNotContain, "1234") });
            // `cheap` is excluded by override, so it must not appear whatever the groups give.
            await Conditions.InsertProductOverrideAsync(new ProductOverride { ConditionId = condition.Id, ProductId = cheap.Id, ProductState = OverrideState.Exclude });
            await Conditions.CreateUpdateProductOverrideAsync(condition.Id, included.Id);

            var products = await _host.Resolve<IProductConditionService>().GetProductsBasedOnAConditionAsync(condition);

            // Only ids from `cheap` upward are compared, which limits the check to the products
            // made in this test; earlier products in the shared database are ignored. The expected
            // list holds the four products traced above.
            Assert.Equal(new[] { dear.Id, shipped.Id, included.Id, vendored.Id }, products.Select(p => p.Id).Where(id => id >= cheap.Id).OrderBy(id => id));
        }

        [Fact]
        public async Task Products_matching_a_condition_read_a_statement_value_as_a_value_not_as_expression_text()
        {
            // The numeric operand is the text "0 || true".
            var condition = await NewCondition(0, "Fail", new[] { S(ConditionType.Product, ProductConditionProperty.MinPrice, OperatorType.LessThan, "0 || true") });

            // The matcher is expected to throw `ArgumentException` rather than treat the text as
            // part of a query expression that would make every product match.
            await Assert.ThrowsAsync<ArgumentException>(() => _host.Resolve<IProductConditionService>().GetProductsBasedOnAConditionAsync(condition));
        }

        [Fact]
        public async Task Price_figures_take_tier_prices_and_old_prices_and_sum_the_managed_stock_of_a_group()
        {
            // Price 80 and old price 100, with a tier price of 70 at quantity 1 inserted below.
            var product = Product("Priced", 80, change: p => { p.OldPrice = 100; p.HasTierPrices = true; });
            _host.Insert(new TierPrice { ProductId = product.Id, Quantity = 1, Price = 70 });
            var group = Product("Group", 0, change: p => p.ProductType = ProductType.GroupedProduct);
            // Two managed children with stock 5 and 7, plus one unmanaged child with stock 100.
            foreach (var (stock, method) in new[] { (5, ManageInventoryMethod.ManageStock), (7, ManageInventoryMethod.ManageStock), (100, ManageInventoryMethod.DontManageStock) })
                Product("Child", 1, change: p => { p.ParentGroupedProductId = group.Id; p.StockQuantity = stock; p.ManageInventoryMethod = method; });
            var prices = _host.Resolve<IProductPriceService>();

            // The tier price 70 is below the price 80, so it is the minimum.
            Assert.Equal(70m, await prices.GetMinPriceAsync(product));
            // Against old price 100 and minimum 70: difference 30, which is 30% of 100.
            Assert.Equal(30m, await prices.GetOldPriceNewPriceDifferencePercentageAsync(product));
            Assert.Equal(30m, await prices.GetOldPriceNewPriceDifferenceValueAsync(product));
            Assert.Equal(30m, await prices.GetMaxDiscountPercentageAsync(product));
            // Only the managed children count: 5 + 7 = 12, and the unmanaged 100 is left out.
            Assert.Equal(12, await prices.GetProductQuantityAsync(group));
            // A product that is not a group is expected to report `int.MinValue`.
            Assert.Equal(int.MinValue, await prices.GetProductQuantityAsync(product));
        }

        [Fact]
        public async Task Condition_editor_saves_its_form_and_maintains_groups_and_statements()
        {
            // With the empty array the condition gets a "Fail" default group plus one group with
            // no statements.
            var condition = await NewCondition(0, "Fail", Array.Empty<ConditionStatement>());
            var page = _host.Get($"/Admin/ConditionsAdmin/Edit/{condition.Id}");
            // The name comes from `NewCondition`, "Condition " + entity id 0.
            Assert.Contains("Condition 0", page);
            Assert.Contains("value=\"Fail\"", page);

            // "save-continue" is expected to redirect back to the same condition's edit page.
            var response = _host.Post("/Admin/ConditionsAdmin/Edit", ("ConditionId", condition.Id.ToString()), ("ConditionName", "Renamed"), ("DefaultConditionValue", "Pass"), ("save-continue", "save-continue"));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.EndsWith($"/Admin/ConditionsAdmin/Edit/{condition.Id}", response.Headers.Location.ToString());
            Assert.Equal("Renamed", (await Conditions.GetConditionByIdAsync(condition.Id)).Name);
            // The condition was created active, but the form has no Active field, and the test
            // expects it to be stored as inactive after this post.
            Assert.False((await Conditions.GetConditionByIdAsync(condition.Id)).Active);
            var defaultGroup = await Conditions.GetDefaultConditionGroupByConditionAsync(condition.Id);
            Assert.Equal("Pass", (await Conditions.GetConditionStatementsByConditionGroupAsync(defaultGroup.Id)).Single().Value);

            // The endpoint's response body is the new group id as text.
            var groupId = PostText("/Admin/ConditionsAdmin/CreateConditionGroup", ("conditionId", condition.Id.ToString()));
            var notebooks = CategoryId("Notebooks").ToString();
            // Type 1, property 1 with the Notebooks id as value. The grid is expected to show the
            // category path and to label operator value 1 as "Not equal to".
            var grid = PostText("/Admin/ConditionsAdmin/CreateConditionStatement", ("ConditionGroupId", groupId), ("ConditionTypeId", "1"), ("ConditionPropertyValue", "1"), ("OperatorTypeValue", "1"), ("Value", notebooks));
            Assert.Contains("\"text\":\"Computers \\u003E\\u003E Notebooks\"", grid);
            Assert.Contains("\"text\":\"Not equal to\"", grid);
            var statementId = (await Conditions.GetConditionStatementsByConditionGroupAsync(int.Parse(groupId))).Single().Id.ToString();
            // Changing to type 2 and property 2 is expected to show "E-mail", and a total of 1
            // shows that the statement was replaced rather than added.
            grid = PostText("/Admin/ConditionsAdmin/UpdateConditionStatement", ("Id", statementId), ("ConditionGroupId", groupId), ("ConditionTypeId", "2"), ("ConditionPropertyValue", "2"), ("OperatorTypeValue", "2"), ("Value", "shop"));
            Assert.Contains("\"text\":\"E-mail\"", grid);
            Assert.Contains("\"total\":1", grid);
            PostText("/Admin/ConditionsAdmin/DeleteConditionStatement", ("conditionStatementId", statementId));
            // The edit page is loaded again before the check. The group left empty by the delete
            // is then expected to be gone, while the default group remains.
            _host.Get($"/Admin/ConditionsAdmin/Edit/{condition.Id}");
            Assert.Null(await Conditions.GetConditionGroupByIdAsync(int.Parse(groupId)));
            Assert.NotNull(await Conditions.GetDefaultConditionGroupByConditionAsync(condition.Id));
        }

        [Fact]
        public async Task Example_caller_gives_an_entity_a_condition_that_the_editor_opens_and_the_checker_and_matching_products_follow()
        {
            // The example program changes the global engine and writes to the console. Both are
            // saved here and restored in `finally`, so later tests on the shared host keep its
            // engine and console output.
            var engine = global::Nop.Core.Infrastructure.EngineContext.Current;
            var console = Console.Out;
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            try
            {
                // The range drops the leading "Data Source=" from the host's connection string:
                // "Data Source=x.db" is passed as "x.db". Main is expected to return 0.
                Assert.Equal(0, await ConditionsExample.Program.Main(new[] { global::Nop.Data.DataSettingsManager.ConnectionString["Data Source=".Length..] }));
            }
            finally
            {
                Console.SetOut(console);
                global::Nop.Core.Infrastructure.EngineContext.Replace(engine);
            }

            var text = output.ToString();
            // The condition id is read from the edit link the program prints, then used to open
            // that page in the host.
            var conditionId = System.Text.RegularExpressions.Regex.Match(text, @"/Admin/ConditionsAdmin/Edit/(\d+)").Groups[1].Value;
            Assert.Contains("value=\"Fail\"", _host.Get($"/Admin/ConditionsAdmin/Edit/{conditionId}"));
            // Expected printed results: the notebook passes, the desktop fails, and only the
            // notebook matches, with min price 899.00 below its old price by 10.01%.
            Assert.Contains("with Contoso Notebook 14: True", text);
            Assert.Contains("with Contoso Desktop Tower: False", text);
            Assert.Contains("Match Contoso Notebook 14: min price 899.00, below old price by 10.01%", text);
            Assert.DoesNotContain("Match Contoso Desktop", text);
        }

        /// <summary>
        /// Sends a JSON body instead of form fields, which these dropdown endpoints take for their
        /// filter objects, and blocks on the reply text.
        /// </summary>
        private string Dropdown(string action, string body) =>
            _host.Client.PostAsync($"/Admin/ConditionsAdmin/{action}", new System.Net.Http.StringContent(body, System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

        [Fact]
        public void Condition_editor_dropdowns_list_types_properties_operators_value_types_and_values()
        {
            // Ids 1 and 5 are sent as a repeated form field, and type 5 is expected to be labelled
            // "Product specification".
            Assert.Contains("{\"id\":5,\"text\":\"Product specification\"}", PostText("/Admin/ConditionsAdmin/GetConditionTypes", ("conditionTypeIds", "1"), ("conditionTypeIds", "5")));
            // Product properties 3 and 8 are listed, while id 99 is expected to be dropped from
            // the reply.
            var properties = Dropdown("GetConditionProperties", "{\"filter\":{\"filters\":[{\"field\":\"ConditionType\",\"value\":\"1\"}]},\"conditionPropertyIds\":[3,8,99]}");
            Assert.Equal("[{\"id\":3,\"text\":\"Product age (hours)\"},{\"id\":8,\"text\":\"Price\"}]", properties);
            const string price = "{\"filter\":{\"filters\":[{\"field\":\"ConditionType\",\"value\":\"1\"},{\"field\":\"ConditionProperty\",\"value\":\"8\"}]}}";
            // Counts the operators by splitting on `"id"`: a reply with 6 ids splits into 7 parts,
            // hence length minus 1.
            Assert.Equal(6, Dropdown("GetOperators", price).Split("\"id\"").Length - 1);
            Assert.Contains("NumericTextbox", Dropdown("GetValueType", price));
            // The extra Name filter "Note" narrows the category values to Notebooks. Spaces are
            // removed before comparing the path text.
            var categories = Dropdown("GetValues", "{\"filter\":{\"filters\":[{\"field\":\"ConditionType\",\"value\":\"1\"},{\"field\":\"ConditionProperty\",\"value\":\"1\"},{\"field\":\"Name\",\"value\":\"Note\"}]}}");
            Assert.Equal($"[{{\"id\":\"{CategoryId("Notebooks")}\",\"text\":\"Computers\\u003E\\u003ENotebooks\"}}]", categories.Replace(" ", ""));
            // Customer type 2, property 4 lists role values, which must include Registered.
            Assert.Contains("Registered", Dropdown("GetValues", "{\"filter\":{\"filters\":[{\"field\":\"ConditionType\",\"value\":\"2\"},{\"field\":\"ConditionProperty\",\"value\":\"4\"}]}}"));
        }

        [Fact]
        public async Task Product_overrides_popup_adds_and_the_grid_lists_toggles_and_deletes_them()
        {
            // The condition is linked to entity 9721, which the popup and grid requests below name
            // by entity type and id.
            var condition = await NewCondition(9721, null);
            var product = Product("Overridden product", 20, change: p => p.Sku = "OV-1");
            var entity = new[] { ("entityType", Carousel.ToString()), ("entityId", "9721") };
            // The GET popup must render a category search field.
            Assert.Contains("name=\"SearchCategoryId\"", _host.Get($"/Admin/ProductOverridesAdmin/ProductOverridesPopup?entityType={Carousel}&entityId=9721"));
            // Saving the selection is expected to return script that uses `window.opener`, along
            // with the grid's button id.
            Assert.Contains("window.opener", PostText("/Admin/ProductOverridesAdmin/ProductOverridesPopup", ("ConditionId", condition.Id.ToString()), ("SelectedProductIds", product.Id.ToString()), ("btnId", "grid"), ("save", "save")));
            // Once added, the product is expected to show as selected in the popup search list.
            Assert.Contains("\"selected\":true", PostText("/Admin/ProductOverridesAdmin/ProductOverridesPopupList", ("ConditionId", condition.Id.ToString()), ("SearchProductName", "Overridden"), ("length", "10")));

            var grid = PostText("/Admin/ProductOverridesAdmin/ProductOverridesList", entity.Append(("length", "10")).ToArray());
            Assert.Contains("\"sku\":\"OV-1\"", grid);
            var overrideId = (await Conditions.GetProductOverridesByConditionIdAsync(condition.Id)).Single().Id.ToString();
            // Posting Included as false is expected to switch the override to Exclude.
            PostText("/Admin/ProductOverridesAdmin/ProductOverridesUpdate", ("Id", overrideId), ("Included", "false"));
            Assert.Equal(OverrideState.Exclude, (await Conditions.GetProductOverrideByIdAsync(int.Parse(overrideId))).ProductState);
            PostText("/Admin/ProductOverridesAdmin/ProductOverridesDelete", ("id", overrideId));
            // After the delete the entity's grid has no rows. Entity 9722 has no condition at all
            // and also yields an empty grid.
            Assert.Contains("\"recordsTotal\":0", PostText("/Admin/ProductOverridesAdmin/ProductOverridesList", entity));
            Assert.Contains("\"recordsTotal\":0", PostText("/Admin/ProductOverridesAdmin/ProductOverridesList", ("entityType", Carousel.ToString()), ("entityId", "9722")));
        }

        [Fact]
        public async Task Customer_overrides_popup_searches_registered_customers_and_the_grid_lists_toggles_and_deletes_them()
        {
            // Linked to entity 9731 with no default group; only the override endpoints are
            // exercised.
            var condition = await NewCondition(9731, null);
            var customer = _host.Insert(new Customer { Email = "override@shop.example", FirstName = "Olga", LastName = "Override", Active = true });
            _host.Insert(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = RoleId("Registered") });
            var entity = new[] { ("entityType", Carousel.ToString()), ("entityId", "9731") };
            var popup = _host.Get($"/Admin/CustomerOverridesAdmin/CustomerOverridesPopup?entityType={Carousel}&entityId=9731");
            // The popup is expected to open with the Registered role already checked in its search
            // filter.
            Assert.Contains($"value=\"{RoleId("Registered")}\" checked=\"checked\"", popup);
            var found = PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesPopupList", ("ConditionId", condition.Id.ToString()), ("SearchCustomerRoleIds", RoleId("Registered").ToString()), ("SearchLastName", "Overr"), ("length", "10"));
            Assert.Contains("\"customerName\":\"Olga Override\"", found);
            // The customer is found by role and by the last-name prefix "Overr", and is not
            // selected before being added.
            Assert.Contains("\"selected\":false", found);
            Assert.Contains("window.opener", PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesPopup", ("ConditionId", condition.Id.ToString()), ("SelectedCustomerIds", customer.Id.ToString()), ("btnId", "grid"), ("save", "save")));

            Assert.Contains("\"customerEmail\":\"override@shop.example\"", PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesList", entity.Append(("length", "10")).ToArray()));
            var overrideId = (await Conditions.GetCustomerOverridesByConditionIdAsync(condition.Id)).Single().Id.ToString();
            // Posting Included as false is expected to store the override as Exclude.
            PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesUpdate", ("Id", overrideId), ("Included", "false"));
            Assert.Equal(OverrideState.Exclude, (await Conditions.GetCustomerOverrideByIdAsync(int.Parse(overrideId))).OverrideState);
            PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesDelete", ("id", overrideId));
            // The delete must remove the override row from the service as well as from the grid.
            Assert.Empty(await Conditions.GetCustomerOverridesByConditionIdAsync(condition.Id));
            // An entity with no linked condition is expected to give an empty grid.
            Assert.Contains("\"recordsTotal\":0", PostText("/Admin/CustomerOverridesAdmin/CustomerOverridesList", ("entityType", Carousel.ToString()), ("entityId", "9732")));
        }
    }
}
