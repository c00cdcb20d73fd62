/*
 * Loads the current customer's shopping cart for the current store whenever a caller passes none,
 * then hands it either to the shared order-totals model factory or to the base controller's
 * checkout-attribute parsing. Callers may therefore omit the cart. The file also stamps a payment
 * request with a fresh order GUID and its UTC creation time, and holds static key strings and lock
 * objects.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Vendors;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Events;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Common;
using Nop.Web.Models.Media;
using Nop.Web.Models.ShoppingCart;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Methods

        private async Task<OrderTotalsModel> PrepareOrderTotalsModelAsync(IList<ShoppingCartItem> cart = null, bool isEditable = true)
        {
            // Only a null cart triggers the lookup of the live cart; an empty list is not treated
            // as missing and is passed on unchanged.
            if (cart == null)
                cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            return await _shoppingCartModelFactory.PrepareOrderTotalsModelAsync(cart, isEditable);
        }

        private async Task ParseAndSaveCheckoutAttributesAsync(IList<ShoppingCartItem> cart = null, IFormCollection form = null)
        {
            if (cart == null)
            {
                cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(),
                    ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            }

            // Calls the base controller's version explicitly, passing the form through unchanged,
            // even when it is null.
            await base.ParseAndSaveCheckoutAttributesAsync(cart, form);
        }

        protected virtual void GenerateOrderGuid(ProcessPaymentRequest processPaymentRequest)
        {
            if (processPaymentRequest == null)
                return;

            // Only an empty GUID is replaced, so calling this again on the same request keeps the
            // first GUID and its timestamp; a null request is simply ignored.
            if (processPaymentRequest.OrderGuid == Guid.Empty)
            {
                processPaymentRequest.OrderGuid = Guid.NewGuid();
                processPaymentRequest.OrderGuidGeneratedOnUtc = DateTime.UtcNow;
            }
        }

        #region Constants

        /// <summary>
        /// These fields are static and not readonly, so any assignment changes the key for every
        /// controller instance.
        /// </summary>
        public static string temporaryShippingAddressKey = "temporary-shipping-address-id";
        public static string temporaryBillingAddressKey = "temporary-billing-address-id";
        /// <summary>
        /// Each lock object is static, so it is shared by all controller instances, and a lock
        /// taken on one applies across the whole process rather than per customer.
        /// </summary>
        private static readonly object ShippingMethodsLocker = new object();
        private static readonly object PaymentMethodsLocker = new object();
        private static readonly object UpdateCountryLocker = new object();
        private static readonly object UpdateAddressLocker = new object();

        #endregion

        #endregion
    }
}
