/*
 * Integration tests for the one-page checkout plugin, driven through a shared host fixture that
 * serves HTTP requests and resolves services. Each test gets a fresh class instance, so the
 * constructor installs the plugin, seeds a test country and state, and empties the cart. Dispose
 * then clears the cart, resets the order-attempt counter, removes the settings tests may change,
 * and uninstalls the plugin. Tests build a cart through the repositories, call the plugin's JSON
 * endpoints as the page script would, and post the checkout form. They then check totals, settings
 * or the placed order read back from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Domain.Payments;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.UI;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure.Consumers;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Managers;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>
    /// Tests in the "host" collection share one HostFixture, so plugin installs, settings and
    /// orders from one test stay visible to the next unless Dispose undoes them.
    /// </summary>
    [Collection("host")]
    public class RealOnePageCheckoutTests : IDisposable
    {
        /// <summary>
        /// Plugin system name passed to the fixture's install and uninstall calls; it must match
        /// the plugin's descriptor for those calls to find it.
        /// </summary>
        private const string SystemName = "ObneRia.Nop.Plugins.RealOnePageCheckout";
        private readonly HostFixture _host;
        private readonly Country _country;
        private readonly StateProvince _state;

        /// <summary>
        /// Runs before every test, because xUnit builds a new instance per test, so each test
        /// starts with the plugin installed and an empty cart.
        /// </summary>
        public RealOnePageCheckoutTests(HostFixture host)
        {
            _host = host;
            _host.InstallPlugin(SystemName);
            // The country is looked up by its "ZZ" code before inserting, so repeated test runs
            // against the same database reuse one row instead of piling up duplicates.
            _country = _host.Resolve<IRepository<Country>>().Table.FirstOrDefault(c => c.TwoLetterIsoCode == "ZZ")
                ?? _host.Insert(new Country { Name = "Testland", TwoLetterIsoCode = "ZZ", AllowsBilling = true, AllowsShipping = true, Published = true });
            // Takes any state already stored for that country and inserts "North" only when there
            // is none; BillingForm posts this state's id.
            _state = _host.Resolve<IRepository<StateProvince>>().Table.FirstOrDefault(s => s.CountryId == _country.Id)
                ?? _host.Insert(new StateProvince { CountryId = _country.Id, Name = "North", Published = true });
            // An interval of 0 lets tests place orders back to back; only the throttling test
            // raises it.
            SetSetting("ordersettings.minimumorderplacementinterval", "0");
            ClearCart();
        }

        /// <summary>
        /// Mirrors the constructor so the next test in the collection starts from the same state.
        /// </summary>
        public void Dispose()
        {
            ClearCart();
            // Without this reset, quick confirm attempts counted in one test could push a later
            // test into the throttle.
            _host.Resolve<ISecurityRequestManager>().ResetAttemptsAsync().GetAwaiter().GetResult();
            // Each of these keys is set by at least one test; deleting them brings back the
            // defaults rather than leaving a test's value behind.
            foreach (var key in new[] { "ordersettings.minimumorderplacementinterval", "shippingsettings.allowpickupinstore", "shippingsettings.activeshippingratecomputationmethodsystemnames",
                "shippingsettings.activepickuppointprovidersystemnames", "realonepagecheckoutsettings.ajaxupdateshippingmethodsoncountyupdate" })
                DeleteSetting(key);
            _host.UninstallPlugin(SystemName);
        }

        /// <summary>
        /// GetSettingAsync yields null for a missing key, so the pattern match skips the delete and
        /// an absent setting is not an error.
        /// </summary>
        private void DeleteSetting(string key)
        {
            var settings = _host.Resolve<ISettingService>();
            if (settings.GetSettingAsync(key).GetAwaiter().GetResult() is { } setting)
                settings.DeleteSettingAsync(setting).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Writes the value for the default store scope, overwriting any earlier value for the key.
        /// </summary>
        private void SetSetting(string key, string value) => _host.Resolve<ISettingService>().SetSettingAsync(key, value).GetAwaiter().GetResult();

        /// <summary>
        /// The predicate matches every row, so this empties all carts in the database, not just the
        /// current customer's.
        /// </summary>
        private void ClearCart() => _host.Resolve<IRepository<ShoppingCartItem>>().DeleteAsync(i => true).GetAwaiter().GetResult();

        /// <summary>
        /// Creates a new product at the given price and puts it in the cart; for example,
        /// AddToCart(5m, ship: true, quantity: 3) gives a 15.00 line that needs shipping.
        /// </summary>
        private Product AddToCart(decimal price, bool ship = false, int quantity = 1)
        {
            // Six hex characters of a new GUID keep product names distinct across calls within one
            // run.
            var product = _host.InsertProduct("Checkout product " + Guid.NewGuid().ToString("N")[..6], p => { p.Price = price; p.IsShipEnabled = ship; });
            // The cart line is attached to whichever customer the work context reports, the
            // customer the test's requests are then checked against.
            var customer = _host.Resolve<IWorkContext>().GetCurrentCustomerAsync().GetAwaiter().GetResult();
            _host.Insert(new ShoppingCartItem { CustomerId = customer.Id, StoreId = _host.Store.Id, ProductId = product.Id, Quantity = quantity, ShoppingCartType = ShoppingCartType.ShoppingCart, CreatedOnUtc = DateTime.UtcNow });
            return product;
        }

        /// <summary>
        /// Fetches a URL through the fixture and parses the body; it throws if the response is not
        /// valid JSON.
        /// </summary>
        private JsonElement GetJson(string url) => JsonDocument.Parse(_host.Get(url)).RootElement;

        /// <summary>
        /// Sends the body as JSON, the way the checkout script calls the plugin endpoints, and
        /// parses the JSON reply.
        /// </summary>
        private JsonElement PostJson(string url, object body)
        {
            var response = _host.Client.PostAsJsonAsync(url, body).GetAwaiter().GetResult();
            // A non-2xx status throws here, so a failing endpoint fails the test at the call
            // rather than at a later property lookup.
            response.EnsureSuccessStatusCode();
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement;
        }

        /// <summary>
        /// Follows the page's own order: the checkout page is loaded first, then the data request
        /// its script makes. Order-placing tests do this before ConfirmOrder.
        /// </summary>
        private void OpenCheckout()
        {
            _host.Get("/order/checkout/");
            GetJson("/RealOnePageCheckout/GetCheckoutData");
        }

        /// <summary>
        /// Posts key/value pairs through the fixture's form post rather than as JSON, matching how
        /// the order form is submitted. It returns the parsed reply.
        /// </summary>
        private JsonElement ConfirmOrder(params (string Key, string Value)[] form)
        {
            var response = _host.Post("/RealOnePageCheckout/ConfirmOrder", form);
            response.EnsureSuccessStatusCode();
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement;
        }

        /// <summary>
        /// Passes the whole reply as the failure message, so the returned errors show up in the
        /// test output when an order is refused.
        /// </summary>
        private static void AssertPlaced(JsonElement result) => Assert.True(result.TryGetProperty("success", out var success) && success.GetBoolean(), result.ToString());

        /// <summary>
        /// A complete billing address in the seeded country and state; shipToSameAddress makes the
        /// billing address serve as the shipping address too.
        /// </summary>
        private (string, string)[] BillingForm() => new[]
        {
            ("billingFirstName", "Ann"), ("billingLastName", "Buyer"), ("billingEmail", "ann@example.test"), ("billingCountry", _country.Id.ToString()), ("billingStateProvince", _state.Id.ToString()),
            ("billingCity", "Town"), ("billingAddress1", "1 Main street"), ("billingZipPostalCode", "12345"), ("billingPhoneNumber", "555"),
            ("shipToSameAddress", "true")
        };

        /// <summary>
        /// storeId 0 reads the value shared by all stores; the result is null when no setting row
        /// exists for that key and scope.
        /// </summary>
        private string Setting(string key, int storeId = 0) => _host.Resolve<ISettingService>().GetSettingAsync(key, storeId).GetAwaiter().GetResult()?.Value;

        /// <summary>
        /// Reloads the current customer from the repository by id, so address ids written by
        /// earlier requests are read back from the database.
        /// </summary>
        private Customer Customer() => _host.Resolve<IRepository<Customer>>().GetById(_host.Resolve<IWorkContext>().GetCurrentCustomerAsync().GetAwaiter().GetResult().Id);

        /// <summary>
        /// Loads an address by a possibly null id, such as a customer's billing or shipping address
        /// id.
        /// </summary>
        private Address Address(int? id) => _host.Resolve<IRepository<Address>>().GetById(id);

        /// <summary>
        /// The totals endpoint returns formatted money strings such as "7.50 USD", which the tests
        /// compare as text.
        /// </summary>
        private JsonElement Totals() => GetJson("/RealOnePageCheckout/GetOrderTotals");

        [Fact]
        public void Install_switches_on_the_one_page_checkout_and_uninstall_turns_the_plugin_off()
        {
            // Installing sets both the store's one-page checkout switch and the plugin's own
            // switch to true.
            Assert.True(bool.Parse(Setting("ordersettings.onepagecheckoutenabled")));
            Assert.True(bool.Parse(Setting("realonepagecheckoutsettings.enablerealonepagecheckout")));
            AddToCart(5m);
            Assert.Equal(HttpStatusCode.OK, _host.Client.GetAsync("/order/checkout/").GetAwaiter().GetResult().StatusCode);

            // After uninstall, the plugin setting is gone and /order/checkout/ sends the client to
            // /checkout, which then loads.
            _host.UninstallPlugin(SystemName);
            try
            {
                Assert.Null(Setting("realonepagecheckoutsettings.enablerealonepagecheckout"));
                var response = _host.Client.GetAsync("/order/checkout/").GetAwaiter().GetResult();
                Assert.Equal("/checkout", response.Headers.Location?.OriginalString);
                Assert.Equal(HttpStatusCode.OK, _host.Client.GetAsync("/checkout").GetAwaiter().GetResult().StatusCode);
            }
            finally
            {
                // Reinstalls even when an assertion fails, so Dispose's uninstall and the
                // following tests still find the plugin installed.
                _host.InstallPlugin(SystemName);
            }
        }

        [Fact]
        public void The_admin_settings_page_saves_a_setting_for_one_store()
        {
            // storeScope picks the other store, so the page shows per-store override boxes, which
            // the assertion checks by name.
            var page = _host.Get("/Admin/RealOnePageCheckoutPluginAdmin/Settings?storeScope=" + _host.OtherStore.Id);
            Assert.Contains("name=\"ShowDiscountBox_OverrideForStore\"", page);
            Assert.Contains("Tax is based on: BillingAddress", page);

            // ShowDiscountBox is left out while its override flag is set, so the other store saves
            // it as false. ShowGiftCardBox has no override flag, so no value is stored for that
            // store.
            var response = _host.Post("/Admin/RealOnePageCheckoutPluginAdmin/Settings?storeScope=" + _host.OtherStore.Id,
                ("EnableRealOnePageCheckout", "true"), ("ShowDiscountBox_OverrideForStore", "true"), ("ShowGiftCardBox", "true"));
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.False(bool.Parse(Setting("realonepagecheckoutsettings.showdiscountbox", _host.OtherStore.Id)));
            Assert.Null(Setting("realonepagecheckoutsettings.showgiftcardbox", _host.OtherStore.Id));
            // The all-stores value of the discount box stays true; only the other store's row
            // changed.
            Assert.True(bool.Parse(Setting("realonepagecheckoutsettings.showdiscountbox")));
        }

        [Fact]
        public void The_old_boolean_settings_are_moved_into_the_lists_at_start()
        {
            // Seeds the old boolean keys and a persisted-fields list, then restarts the host so
            // the start-up migration runs on them.
            SetSetting("realonepagecheckoutsettings.ajaxupdateshippingmethodsoncountyupdate", "True");
            SetSetting("realonepagecheckoutsettings.ajaxupdateshippingmethodsoncityupdate", "True");
            SetSetting("realonepagecheckoutsettings.ajaxupdatepaymentmethodsoncountryupdate", "False");
            SetSetting("realonepagecheckoutsettings.persistedshippingaddressfields", "CountryId");
            _host.Restart();

            // After the restart the migrated boolean keys are gone. The shipping-update list holds
            // four address fields, City has joined the persisted shipping fields, and the
            // payment-update list holds CountryId. The "county" key was not migrated and keeps its
            // value.
            Assert.Null(Setting("realonepagecheckoutsettings.ajaxupdateshippingmethodsoncityupdate"));
            Assert.Null(Setting("realonepagecheckoutsettings.ajaxupdatepaymentmethodsoncountryupdate"));
            Assert.Equal("CountryId,StateProvinceId,City,ZipPostalCode", Setting("realonepagecheckoutsettings.ajaxupdateshippingmethodsonaddressfieldsupdate"));
            Assert.Equal("CountryId,City", Setting("realonepagecheckoutsettings.persistedshippingaddressfields"));
            Assert.Equal("CountryId", Setting("realonepagecheckoutsettings.ajaxupdatepaymentmethodsonaddressfieldsupdate"));
            Assert.Equal("True", Setting("realonepagecheckoutsettings.ajaxupdateshippingmethodsoncountyupdate"));
        }

        [Fact]
        public void Buy_now_adds_the_product_the_old_url_and_the_host_pages_lead_to_the_checkout_and_the_flyout_cart_refreshes()
        {
            var product = _host.InsertProduct("Buy now product", p => p.Price = 3m);
            // Requesting the buy-now URL twice still leaves quantity 1, so a repeated buy-now does
            // not add the product a second time.
            _host.Get("/order/checkout/?productId=" + product.Id);
            _host.Get("/order/checkout/?productId=" + product.Id);
            Assert.Equal(1, _host.Resolve<IRepository<ShoppingCartItem>>().Table.Single(i => i.ProductId == product.Id).Quantity);
            // The flyout cart reflects the buy-now item with its quantity.
            Assert.Contains("Buy now product x 1", _host.Get("/NopOPCFlyoutCart/"));

            // The old plugin URL is a permanent redirect to the checkout, and /checkout redirects
            // there as well.
            var old = _host.Client.GetAsync("/realonepagecheckout/").GetAwaiter().GetResult();
            Assert.Equal(HttpStatusCode.MovedPermanently, old.StatusCode);
            Assert.Equal("/order/checkout", old.Headers.Location?.OriginalString);
            Assert.Equal("/order/checkout", _host.Client.GetAsync("/checkout").GetAwaiter().GetResult().Headers.Location?.OriginalString);
            Assert.Equal(HttpStatusCode.OK, _host.Client.GetAsync("/cart").GetAwaiter().GetResult().StatusCode);
            // With the cart disabled, /cart, which loaded normally a moment before, now redirects
            // to the checkout.
            SetSetting("realonepagecheckoutsettings.disableshoppingcart", "True");
            Assert.Equal("/order/checkout", _host.Client.GetAsync("/cart").GetAwaiter().GetResult().Headers.Location?.OriginalString);
        }

        [Fact]
        public void Address_edits_change_the_temporary_addresses_and_the_states_of_a_country_are_listed()
        {
            AddToCart(5m);
            _host.Get("/order/checkout/");
            // UpdateCountry replies with a JSON null body, yet it still stores the country on the
            // billing address, as checked below.
            Assert.Equal(JsonValueKind.Null, PostJson("/RealOnePageCheckout/UpdateCountry", new { AddressType = "billing", CountryId = _country.Id }).ValueKind);
            // Each UpdateAddress call writes one field of the temporary shipping address, so City
            // and StateProvinceId are sent separately.
            PostJson("/RealOnePageCheckout/UpdateAddress", new { AddressType = "shipping", Field = "City", Value = "Harbour" });
            PostJson("/RealOnePageCheckout/UpdateAddress", new { AddressType = "shipping", Field = "StateProvinceId", Value = _state.Id.ToString() });
            var customer = Customer();
            Assert.Equal(_country.Id, Address(customer.BillingAddressId).CountryId);
            Assert.Equal("Harbour", Address(customer.ShippingAddressId).City);
            Assert.Equal(_state.Id, Address(customer.ShippingAddressId).StateProvinceId);

            // The first number starts with the seeded country code and is accepted; "12" is
            // refused.
            Assert.Equal("Valid", PostJson("/RealOnePageCheckout/CheckVatNumber", new { VatNumber = "ZZ12345" }).GetProperty("vatNumberStatus").GetString());
            Assert.Equal("Invalid", PostJson("/RealOnePageCheckout/CheckVatNumber", new { VatNumber = "12" }).GetProperty("vatNumberStatus").GetString());
            // addSelectStateItem=true puts a "select state" entry first, so the seeded state is at
            // index 1 and the list has two entries.
            var states = GetJson("/RealOnePageCheckout/GetStatesByCountryId?countryId=" + _country.Id + "&addSelectStateItem=true");
            Assert.Equal(new[] { "Address.SelectState", "North" }.Length, states.GetArrayLength());
            Assert.Equal("North", states[1].GetProperty("text").GetString());
        }

        [Fact]
        public void Shipping_methods_estimate_and_pickup_point_set_the_shipping_option_the_placed_order_carries()
        {
            // Three shippable items at 5.00; the rate of 7.50 that follows matches 2.50 per item,
            // as do the 5.00 for two and 10.00 for four in the cart-change test.
            AddToCart(5m, ship: true, quantity: 3);
            _host.Get("/order/checkout/");
            var methods = GetJson("/RealOnePageCheckout/GetShippingMethods?countryId=" + _country.Id).GetProperty("shippingMethods");
            Assert.Equal(7.5m, methods[0].GetProperty("rate").GetDecimal());
            // Choosing the "Ground" option moves its 7.50 rate into the shipping line of the
            // totals.
            PostJson("/RealOnePageCheckout/UpdateShippingMethod", new { ShippingMethodSystemName = "Shipping.StandIn", SelectedName = "Ground" });
            Assert.Equal("7.50 USD", Totals().GetProperty("shipping").GetString());

            // Estimating with a country and zip returns the same 7.50 rate; with neither country
            // nor zip, the reply holds two errors.
            var estimate = PostJson("/RealOnePageCheckout/CalculateEstimateShipping", new { CountryId = _country.Id, ZipPostalCode = "123" });
            Assert.Equal(7.5m, estimate.GetProperty("shippingOptions")[0].GetProperty("rate").GetDecimal());
            Assert.Equal(2, PostJson("/RealOnePageCheckout/CalculateEstimateShipping", new { ZipPostalCode = "" }).GetProperty("errors").GetArrayLength());

            // Pickup must be allowed before SetPickupInStoreAsShippingMethod will take a point;
            // the point value is the store id and provider name joined by three underscores.
            SetSetting("shippingsettings.allowpickupinstore", "True");
            PostJson("/RealOnePageCheckout/SetPickupInStoreAsShippingMethod", new { PickUpInStore = true, PickUpPoint = _host.Store.Id + "___Pickup.StandIn" });
            Assert.Equal("Pickup point: " + _host.Store.Name, Totals().GetProperty("selectedShippingMethod").GetString());
            // Turning pickup off brings back the earlier "Ground" choice as the selected method.
            PostJson("/RealOnePageCheckout/SetPickupInStoreAsShippingMethod", new { PickUpInStore = false, PickUpPoint = "0___Pickup.StandIn" });
            Assert.Equal("Ground", Totals().GetProperty("selectedShippingMethod").GetString());

            GetJson("/RealOnePageCheckout/GetCheckoutData");
            // The placed order keeps the ground rate: 15.00 for goods plus 7.50 shipping gives
            // 22.50. Its shipping address is the billing address, hence the city "Town".
            AssertPlaced(ConfirmOrder(BillingForm()));
            var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
            Assert.Equal((7.5m, "Ground", 22.5m), (order.OrderShipping, order.ShippingMethod, order.OrderTotal));
            Assert.Equal("Town", Address(order.ShippingAddressId).City);
        }

        [Fact]
        public void A_chosen_pickup_point_places_the_order_for_pickup_without_a_shipping_address()
        {
            AddToCart(5m, ship: true);
            OpenCheckout();
            SetSetting("shippingsettings.allowpickupinstore", "True");
            // the pickup points come from the active pickup point providers, whatever shipping rate methods are active
            JsonElement PickupModel() => JsonDocument.Parse(GetJson("/RealOnePageCheckout/GetCheckoutData").GetProperty("configuration").GetProperty("pickUpInStoreModel").GetString()).RootElement;
            // With no rate computation methods active, the single pickup point still appears,
            // carrying the store id and provider name.
            SetSetting("shippingsettings.activeshippingratecomputationmethodsystemnames", "");
            var point = PickupModel().GetProperty("pickupPoints").EnumerateArray().Single();
            Assert.Equal((_host.Store.Id.ToString(), "Pickup.StandIn"), (point.GetProperty("Id").GetString(), point.GetProperty("ProviderSystemName").GetString()));
            DeleteSetting("shippingsettings.activeshippingratecomputationmethodsystemnames");
            // With no pickup providers active, the model lists no points and no warnings.
            SetSetting("shippingsettings.activepickuppointprovidersystemnames", "");
            var none = PickupModel();
            Assert.Equal((0, 0), (none.GetProperty("pickupPoints").GetArrayLength(), none.GetProperty("warnings").GetArrayLength()));
            DeleteSetting("shippingsettings.activepickuppointprovidersystemnames");
            PostJson("/RealOnePageCheckout/SetPickupInStoreAsShippingMethod", new { PickUpInStore = true, PickUpPoint = _host.Store.Id + "___Pickup.StandIn" });
            // The form adds PickupInStore=true. The order then has no shipping address, takes the
            // pickup point name and provider as its method, and totals only the 5.00 goods.
            AssertPlaced(ConfirmOrder(BillingForm().Append(("PickupInStore", "true")).ToArray()));
            var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
            Assert.Equal((true, null, "Pickup point: " + _host.Store.Name, "Pickup.StandIn", 5m),
                (order.PickupInStore, order.ShippingAddressId, order.ShippingMethod, order.ShippingRateComputationMethodSystemName, order.OrderTotal));
        }

        [Fact]
        public void After_a_cart_change_the_page_takes_the_shipping_methods_and_totals_again_at_the_new_rate()
        {
            // Two shippable items give 5.00 shipping at 2.50 each before the cart change.
            AddToCart(5m, ship: true, quantity: 2);
            var page = _host.Get("/order/checkout/");
            GetJson("/RealOnePageCheckout/GetCheckoutData");
            Assert.Equal("5.00 USD", Totals().GetProperty("shipping").GetString());
            // The page script must refresh only for forms inside #opc-cart, and must fetch the
            // shipping methods before the totals, so the totals are read at the new rate.
            Assert.Matches(@"refresh = function \(form\) \{\s*if \(!form\.closest\('#opc-cart'\)\) return;[^}]*fetch\('/RealOnePageCheckout/GetShippingMethods\?countryId=' \+ countryId\)\)\s*\.then\(function \(\) \{ return fetch\('/RealOnePageCheckout/GetOrderTotals'\); \}\)", page);
            Assert.Contains("body: JSON.stringify(data) }).then(show).then(function () { refresh(form); });", page);

            var line = _host.Resolve<IRepository<ShoppingCartItem>>().Table.Single();
            // Raising the quantity to 4 and fetching the shipping methods again, here with
            // countryId=0, lifts shipping to 10.00, and the placed order carries that amount.
            PostJson("/RealOnePageCheckout/UpdateShoppingCartItem", new { CartItemId = line.Id, CartItemQuantity = 4 });
            GetJson("/RealOnePageCheckout/GetShippingMethods?countryId=0");
            Assert.Equal("10.00 USD", Totals().GetProperty("shipping").GetString());
            AssertPlaced(ConfirmOrder(BillingForm()));
            Assert.Equal(10m, _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First().OrderShipping);
        }

        [Fact]
        public void Payment_methods_and_reward_points_are_chosen_and_counted_in_the_totals()
        {
            AddToCart(20m);
            var customer = Customer();
            // Five reward points for this customer and store; with points in use they take 5.00
            // off the 20.00 order, giving the 15.00 total asserted below.
            _host.Insert(new RewardPointsHistory { CustomerId = customer.Id, StoreId = _host.Store.Id, Points = 5, CreatedOnUtc = DateTime.UtcNow });
            _host.Get("/order/checkout/");
            // Selecting the payment method is stored server side, so the next GetPaymentMethods
            // call reports it as selected along with its payment info text.
            PostJson("/RealOnePageCheckout/UpdatePaymentMethod", new { PaymentMethodSystemName = "Payments.StandIn" });
            PostJson("/RealOnePageCheckout/UseRewardPoints", new { UseRewardPoints = true });
            var payment = GetJson("/RealOnePageCheckout/GetPaymentMethods");
            Assert.True(payment.GetProperty("paymentMethods")[0].GetProperty("selected").GetBoolean());
            Assert.Equal("You pay when the order arrives.", payment.GetProperty("paymentMethods")[0].GetProperty("customProperties").GetProperty("paymentInfo").GetString());
            Assert.Equal(5, payment.GetProperty("rewardPointsBalance").GetInt32());
            Assert.Equal("15.00 USD", Totals().GetProperty("orderTotal").GetString());
            // The points row is deleted here because Dispose does not touch reward points history.
            _host.Resolve<IRepository<RewardPointsHistory>>().DeleteAsync(h => h.CustomerId == customer.Id).GetAwaiter().GetResult();
        }

        [Fact]
        public void Cart_lines_are_updated_and_deleted()
        {
            AddToCart(4m);
            var line = _host.Resolve<IRepository<ShoppingCartItem>>().Table.Single();
            // An empty array means the quantity update raised no warnings; three items at 4.00
            // then give a 12.00 subtotal.
            Assert.Equal(0, PostJson("/RealOnePageCheckout/UpdateShoppingCartItem", new { CartItemId = line.Id, CartItemQuantity = 3 }).GetArrayLength());
            Assert.Equal(3, GetJson("/RealOnePageCheckout/GetShoppingCartItems").GetProperty("items")[0].GetProperty("quantity").GetInt32());
            Assert.Equal("12.00 USD", Totals().GetProperty("subTotal").GetString());
            // Deleting the only line leaves a cart count of 0.
            Assert.Equal(0, PostJson("/RealOnePageCheckout/DeleteShoppingCartItem", new { CartItemId = line.Id }).GetProperty("cartItemsCount").GetInt32());
        }

        [Fact]
        public void Checkout_attributes_are_listed_saved_priced_and_required_at_confirmation()
        {
            // A required text attribute and an optional dropdown whose value adds 4.75; the
            // finally block deletes all three rows whether or not the test passes.
            var attribute = _host.Insert(new CheckoutAttribute { Name = "Gift note", IsRequired = true, AttributeControlType = AttributeControlType.TextBox });
            var wrap = _host.Insert(new CheckoutAttribute { Name = "Gift wrap", DisplayOrder = 1, AttributeControlType = AttributeControlType.DropdownList });
            var wrapped = _host.Insert(new CheckoutAttributeValue { CheckoutAttributeId = wrap.Id, Name = "Wrapped", PriceAdjustment = 4.75m });
            try
            {
                AddToCart(5m);
                OpenCheckout();
                // The required attribute sorts first, since the wrap attribute has DisplayOrder 1.
                Assert.Equal("Gift note", GetJson("/RealOnePageCheckout/GetCheckoutAttributes")[0].GetProperty("name").GetString());
                // Confirming before the attribute is filled returns a "Please select" error naming
                // it.
                Assert.Contains("Please select Gift note", ConfirmOrder(BillingForm()).GetProperty("errors").EnumerateArray().Select(e => e.GetString()));

                // Attribute fields are posted as checkout_attribute_{id}; a dropdown is posted
                // with the id of the chosen value.
                var response = _host.Post("/RealOnePageCheckout/UpdateCheckoutAttributes", ("checkout_attribute_" + attribute.Id, "Happy 40th, Mo"), ("checkout_attribute_" + wrap.Id, wrapped.Id.ToString()));
                // The reply's section property carries the selected attributes as XML, which is
                // later compared with the order's stored XML.
                var xml = JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement.GetProperty("selectedcheckoutattributesectionhtml").GetString();
                Assert.Contains("<CheckoutAttributeValue><Value>Happy 40th, Mo</Value></CheckoutAttributeValue></CheckoutAttribute>", xml);
                // The 5.00 product plus the 4.75 wrap adjustment makes a 9.75 subtotal. The placed
                // order keeps 9.75 as both subtotal and total, together with the same XML.
                Assert.Equal("9.75 USD", Totals().GetProperty("subTotal").GetString());
                AssertPlaced(ConfirmOrder(BillingForm()));
                var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
                Assert.Equal((9.75m, 9.75m, xml), (order.OrderSubtotal, order.OrderTotal, order.CheckoutAttributesXml));
            }
            finally
            {
                _host.Resolve<IRepository<CheckoutAttributeValue>>().DeleteAsync(wrapped).GetAwaiter().GetResult();
                _host.Resolve<IRepository<CheckoutAttribute>>().DeleteAsync(wrap).GetAwaiter().GetResult();
                _host.Resolve<IRepository<CheckoutAttribute>>().DeleteAsync(attribute).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void A_discount_code_lowers_the_totals_until_it_is_removed_and_a_wrong_code_is_refused()
        {
            // A random suffix keeps the coupon code unique across runs; the discount only applies
            // once the code is entered.
            var discount = _host.Insert(new Discount { Name = "Ten percent", CouponCode = "SAVE10-" + Guid.NewGuid().ToString("N")[..4], RequiresCouponCode = true, UsePercentage = true, DiscountPercentage = 10 });
            AddToCart(25m, quantity: 2);
            // Spaces around the code are trimmed, so the padded code still applies. Ten percent of
            // 50.00 (two at 25.00) is 5.00, leaving 45.00.
            var box = PostJson("/RealOnePageCheckout/ApplyDiscountCode", new { DiscountCouponCode = " " + discount.CouponCode + " " });
            Assert.Equal("The coupon code was applied", box.GetProperty("messages")[0].GetString());
            Assert.Equal(discount.Id, box.GetProperty("appliedDiscountsWithCodes")[0].GetProperty("id").GetInt32());
            Assert.Equal("-5.00 USD", Totals().GetProperty("orderTotalDiscount").GetString());
            Assert.Equal("45.00 USD", Totals().GetProperty("orderTotal").GetString());

            // An unknown code is refused with a message. Removing the applied discount by id
            // brings the total back to 50.00.
            Assert.Equal("The coupon code you entered couldn't be applied to your order",
                PostJson("/RealOnePageCheckout/ApplyDiscountCode", new { DiscountCouponCode = "NOPE" }).GetProperty("messages")[0].GetString());
            PostJson("/RealOnePageCheckout/RemoveDiscountCode", new { DiscountId = discount.Id });
            Assert.Equal("50.00 USD", Totals().GetProperty("orderTotal").GetString());
        }

        [Fact]
        public void A_gift_card_pays_part_of_the_order_until_it_is_removed()
        {
            // An active gift card of 15.00 against a 40.00 cart leaves 25.00 to pay, and an
            // unknown card code is reported as not applied.
            var card = _host.Insert(new GiftCard { Amount = 15m, IsGiftCardActivated = true, GiftCardCouponCode = "GC-" + Guid.NewGuid().ToString("N")[..6] });
            AddToCart(40m);
            Assert.True(PostJson("/RealOnePageCheckout/ApplyGiftCard", new { GiftCardCouponCode = card.GiftCardCouponCode }).GetProperty("isApplied").GetBoolean());
            Assert.False(PostJson("/RealOnePageCheckout/ApplyGiftCard", new { GiftCardCouponCode = "GC-NONE" }).GetProperty("isApplied").GetBoolean());
            Assert.Equal("25.00 USD", Totals().GetProperty("orderTotal").GetString());
            // Removing the card by id brings the total back to 40.00.
            PostJson("/RealOnePageCheckout/RemoveGiftCardCode", new { GiftCardId = card.Id });
            Assert.Equal("40.00 USD", Totals().GetProperty("orderTotal").GetString());
        }

        [Fact]
        public void Confirm_order_collects_every_error_of_an_empty_address_and_places_nothing()
        {
            AddToCart(5m);
            // The order count is taken first, so the final assertion proves that the refused
            // confirmation created no order.
            var orders = _host.Resolve<IRepository<Order>>().Table.Count();
            // Only shipToSameAddress is sent, so every required address field is missing. Each
            // resource key listed must be among the returned errors.
            var result = ConfirmOrder(("shipToSameAddress", "true"));
            Assert.False(result.GetProperty("success").GetBoolean());
            var errors = result.GetProperty("errors").EnumerateArray().Select(e => e.GetString()).ToList();
            foreach (var key in new[] { "Address.Fields.FirstName.Required", "Address.Fields.LastName.Required", "Address.Fields.Email.Required", "Address.Fields.Country.Required", "Account.Fields.City.Required", "Account.Fields.ZipPostalCode.Required" })
                Assert.True(errors.Contains(key), string.Join(" | ", errors));
            Assert.Equal(orders, _host.Resolve<IRepository<Order>>().Table.Count());
        }

        [Fact]
        public void Repeated_attempts_within_two_seconds_are_throttled_and_an_order_just_placed_blocks_the_next()
        {
            AddToCart(5m);
            // the fifth quick attempt after the first is refused (the fourth when the last test's attempt was just before)
            var attempts = Enumerable.Range(0, 6).Select(_ => ConfirmOrder()).ToList();
            // A throttled reply has no "success" property. FindIndex gives -1 if every attempt had
            // one, which fails the range check.
            var throttled = attempts.FindIndex(a => !a.TryGetProperty("success", out _));
            Assert.InRange(throttled, 4, 5);
            // Every attempt before the throttled one was refused for validation, not placed,
            // because the form was empty.
            Assert.All(attempts.Take(throttled), a => Assert.False(a.GetProperty("success").GetBoolean()));
            Assert.Equal("Please wait several seconds before placing a new order!", attempts[throttled].GetProperty("errors")[0].GetString());
            // Resets the attempt counter so the complete order below is not throttled.
            _host.Resolve<ISecurityRequestManager>().ResetAttemptsAsync().GetAwaiter().GetResult();

            OpenCheckout();
            AssertPlaced(ConfirmOrder(BillingForm()));
            // With a 60-second interval set after one placed order, a second order from the same
            // customer is refused with the "already placed" error.
            SetSetting("ordersettings.minimumorderplacementinterval", "60");
            AddToCart(5m);
            OpenCheckout();
            Assert.Contains("already placed another order", ConfirmOrder(BillingForm()).GetProperty("errors")[0].GetString());
        }

        [Fact]
        public void Post_processing_after_a_redirect_goes_home_for_unknown_orders_and_methods_without_redirection()
        {
            AddToCart(5m);
            OpenCheckout();
            AssertPlaced(ConfirmOrder(BillingForm()));
            var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
            // An id of 0, an id with no order, and a real order paid by a method that does not
            // redirect all send the client to the home page.
            foreach (var id in new[] { 0, 999999, order.Id })
                Assert.Equal("/", _host.Client.GetAsync("/RealOnePageCheckout/PostProcessPaymentAfterRedirect?orderId=" + id).GetAwaiter().GetResult().Headers.Location?.OriginalString);
        }

        [Fact]
        public void The_payment_script_consumer_adds_an_active_payment_plugins_script_to_the_checkout_page_only()
        {
            // Turns on the sandbox mode that the consumer reads for this payment plugin, and
            // builds a plugin manager in which that plugin is the only active method.
            SetSetting("squarePaymentSettings.UseSandbox", "True");
            var square = new StandInPaymentMethod { PluginDescriptor = new PluginDescriptor { SystemName = "Payments.Square", Installed = true } };
            var manager = new PaymentPluginManager(new PaymentSettings { ActivePaymentMethodSystemNames = { "Payments.Square" } }, new IPaymentMethod[] { square });
            // Builds an action context for the given controller and action, lets the consumer
            // handle a page-rendering event, and returns the footer scripts it registered.
            string Scripts(string controller, string action)
            {
                var html = _host.Resolve<INopHtmlHelper>();
                var routeData = new RouteData(new RouteValueDictionary { ["controller"] = controller, ["action"] = action });
                var accessor = new ActionContextAccessor { ActionContext = new ActionContext(new DefaultHttpContext(), routeData, new ActionDescriptor()) };
                new PageRenderingEventConsumer(_host.Resolve<IPaymentService>(), manager, new PaymentSettings(), _host.Resolve<ISettingService>(),
                    new CurrencySettings(), _host.Resolve<ICurrencyService>(), accessor).HandleEventAsync(new PageRenderingEvent(html)).GetAwaiter().GetResult();
                return html.GenerateScripts(ResourceLocation.Footer).ToString();
            }
            // The checkout route gets the plugin's sandbox payment script; the cart route gets no
            // footer scripts at all.
            Assert.Contains("https://js.squareupsandbox.com/v2/paymentform", Scripts("RealOnePageCheckout", "RealOnePageCheckout"));
            Assert.Equal(string.Empty, Scripts("ShoppingCart", "Cart"));
            // Removes the sandbox setting here, since Dispose's list does not include it.
            DeleteSetting("squarepaymentsettings.usesandbox");
        }

        [Fact]
        public void A_sample_cart_goes_through_the_checkout_page_to_a_placed_order()
        {
            // One line of quantity 2 at 10.00, so the page counts one product and the order totals
            // 20.00.
            AddToCart(10m, quantity: 2);
            var page = _host.Get("/order/checkout/");
            Assert.Contains("Products in the cart: <span id=\"opc-total-products\">1</span>", page);

            var data = GetJson("/RealOnePageCheckout/GetCheckoutData");
            // The checkout data lists the installed payment method first, and ConfirmOrder posts
            // no payment choice, so the order is placed with that method.
            Assert.Equal("Payments.StandIn", data.GetProperty("paymentMethods").GetProperty("paymentMethods")[0].GetProperty("paymentMethodSystemName").GetString());

            var result = ConfirmOrder(BillingForm());
            AssertPlaced(result);
            var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
            // The reply's redirect points at the completed page for the new order id, and that
            // page shows the order number.
            Assert.Equal("/checkout/completed/" + order.Id, result.GetProperty("redirect").GetString());
            Assert.Equal(20m, order.OrderTotal);
            Assert.Equal(10, order.PaymentStatusId);
            Assert.Contains("order number <span id=\"order-number\">" + order.Id, _host.Get(result.GetProperty("redirect").GetString()));
        }
    }
}
