using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Managers;
using Xunit;

namespace ObneRia.Tests
{
    [Collection("host")]
    public class RealOnePageCheckoutTests : IDisposable
    {
        private const string SystemName = "ObneRia.Nop.Plugins.RealOnePageCheckout";
        private readonly HostFixture _host;
        private readonly Country _country;

        public RealOnePageCheckoutTests(HostFixture host)
        {
            _host = host;
            _host.InstallPlugin(SystemName);
            _country = _host.Resolve<IRepository<Country>>().Table.FirstOrDefault(c => c.TwoLetterIsoCode == "ZZ")
                ?? _host.Insert(new Country { Name = "Testland", TwoLetterIsoCode = "ZZ", AllowsBilling = true, AllowsShipping = true, Published = true });
            SetSetting("ordersettings.minimumorderplacementinterval", "0");
            ClearCart();
        }

        public void Dispose()
        {
            ClearCart();
            _host.Resolve<ISecurityRequestManager>().ResetAttemptsAsync().GetAwaiter().GetResult();
            var settings = _host.Resolve<ISettingService>();
            settings.DeleteSettingAsync(settings.GetSettingAsync("ordersettings.minimumorderplacementinterval").GetAwaiter().GetResult()).GetAwaiter().GetResult();
            _host.UninstallPlugin(SystemName);
        }

        private void SetSetting(string key, string value) => _host.Resolve<ISettingService>().SetSettingAsync(key, value).GetAwaiter().GetResult();

        private void ClearCart() => _host.Resolve<IRepository<ShoppingCartItem>>().DeleteAsync(i => true).GetAwaiter().GetResult();

        private Product AddToCart(decimal price, bool ship = false, int quantity = 1)
        {
            var product = _host.InsertProduct("Checkout product " + Guid.NewGuid().ToString("N")[..6], p => { p.Price = price; p.IsShipEnabled = ship; });
            var customer = _host.Resolve<IWorkContext>().GetCurrentCustomerAsync().GetAwaiter().GetResult();
            _host.Insert(new ShoppingCartItem { CustomerId = customer.Id, StoreId = _host.Store.Id, ProductId = product.Id, Quantity = quantity, ShoppingCartType = ShoppingCartType.ShoppingCart, CreatedOnUtc = DateTime.UtcNow });
            return product;
        }

        private JsonElement GetJson(string url) => JsonDocument.Parse(_host.Get(url)).RootElement;

        private JsonElement PostJson(string url, object body)
        {
            var response = _host.Client.PostAsJsonAsync(url, body).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement;
        }

        private JsonElement ConfirmOrder(params (string Key, string Value)[] form)
        {
            var response = _host.Post("/RealOnePageCheckout/ConfirmOrder", form);
            response.EnsureSuccessStatusCode();
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement;
        }

        private (string, string)[] BillingForm() => new[]
        {
            ("billingFirstName", "Ann"), ("billingLastName", "Buyer"), ("billingEmail", "ann@example.test"), ("billingCountry", _country.Id.ToString()),
            ("billingCity", "Town"), ("billingAddress1", "1 Main street"), ("billingZipPostalCode", "12345"), ("billingPhoneNumber", "555"),
            ("shipToSameAddress", "true")
        };

        [Fact]
        public void A_sample_cart_goes_through_the_checkout_page_to_a_placed_order()
        {
            AddToCart(10m, quantity: 2);
            var page = _host.Get("/order/checkout/");
            Assert.Contains("Products in the cart: <span id=\"opc-total-products\">1</span>", page);

            var data = GetJson("/RealOnePageCheckout/GetCheckoutData");
            Assert.Equal("Payments.StandIn", data.GetProperty("paymentMethods").GetProperty("paymentMethods")[0].GetProperty("paymentMethodSystemName").GetString());

            var result = ConfirmOrder(BillingForm());
            Assert.True(result.GetProperty("success").GetBoolean(), result.ToString());
            var order = _host.Resolve<IRepository<Order>>().Table.OrderByDescending(o => o.Id).First();
            Assert.Equal("/checkout/completed/" + order.Id, result.GetProperty("redirect").GetString());
            Assert.Equal(20m, order.OrderTotal);
            Assert.Equal(10, order.PaymentStatusId);
            Assert.Contains("order number <span id=\"order-number\">" + order.Id, _host.Get(result.GetProperty("redirect").GetString()));
        }
    }
}
