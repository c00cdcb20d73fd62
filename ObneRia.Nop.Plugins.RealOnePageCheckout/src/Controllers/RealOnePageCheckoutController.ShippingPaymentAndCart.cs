/*
 * JSON endpoints for the one-page checkout page that read and change the current customer's cart,
 * shipping choice, payment choice, reward point use, checkout attributes and discount coupon. Most
 * actions load the current customer and store from the work and store contexts and keep the
 * customer's choices as per-store generic attributes, which other checkout steps then read back.
 * Each result is returned through CamelCaseJson. The private pickup helper either stores a chosen
 * pickup point as the selected shipping option, or clears the pickup choice and lets
 * SetDefaultShippingOptionAsync pick from a freshly prepared shipping method model.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Events;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Discounts;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.ShoppingCart;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Methods

        /// <summary>
        /// With pickUpInStore true, pickUpPointId must match the Id of a point returned by the
        /// provider named in pickUpPointProviderName for this store, or an exception is thrown
        /// after any shipping address has already been reset and saved.
        /// </summary>
        private async Task SetPickupInStoreAsShippingMethodInternalAsync(bool pickUpInStore, string pickUpPointId, string pickUpPointProviderName)
        {
            if (pickUpInStore)
            {
                // Only a customer who has a shipping address (id above zero) has it reset; the
                // address and the customer are both written back.
                if ((await _workContext.GetCurrentCustomerAsync()).ShippingAddressId > 0)
                {
                    var shippingAddress = await _customerService.GetCustomerShippingAddressAsync(await _workContext.GetCurrentCustomerAsync());

                    ResetExistingAddress(shippingAddress, false);

                    await _addressService.UpdateAddressAsync(shippingAddress);
                    await _customerService.UpdateCustomerAsync(await _workContext.GetCurrentCustomerAsync());
                }

                // Pickup points are looked up with the customer's billing address id, or 0 when it
                // is null.
                var pickupPoints =
                    (await _shippingService.GetPickupPointsAsync(
                        (await _workContext.GetCurrentCustomerAsync()).BillingAddressId ?? 0, await _workContext.GetCurrentCustomerAsync(),
                        pickUpPointProviderName, (await _storeContext.GetCurrentStoreAsync()).Id)).PickupPoints.ToList();

                // The id is compared with Equals, so the match is case-sensitive.
                var selectedPoint = pickupPoints.FirstOrDefault(x => x.Id.Equals(pickUpPointId));
                if (selectedPoint == null)
                    throw new Exception("Pickup point is not allowed");

                // The shipping option is built from the point itself: its fee becomes the rate and
                // its provider becomes the rate computation method, so later steps price the order
                // as pickup.
                var pickUpInStoreShippingOption = new ShippingOption
                {
                    Name = string.Format(
                    await _localizationService.GetResourceAsync("Checkout.PickupPoints.Name"), selectedPoint.Name),
                    Rate = selectedPoint.PickupFee,
                    Description = selectedPoint.Description,
                    ShippingRateComputationMethodSystemName = selectedPoint.ProviderSystemName
                };

                // Both the option and the point are saved, so code that reads either attribute
                // sees the pickup choice.
                await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute, pickUpInStoreShippingOption, (await _storeContext.GetCurrentStoreAsync()).Id);
                await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedPickupPointAttribute, selectedPoint, (await _storeContext.GetCurrentStoreAsync()).Id);
            }
            else
            {
                var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart,
                    (await _storeContext.GetCurrentStoreAsync()).Id);

                // Saving null for both attributes clears the earlier pickup choice before a
                // default delivery option is chosen.
                await _genericAttributeService.SaveAttributeAsync<ShippingOption>(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute, null, (await _storeContext.GetCurrentStoreAsync()).Id);

                await _genericAttributeService.SaveAttributeAsync<PickupPoint>(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedPickupPointAttribute, null, (await _storeContext.GetCurrentStoreAsync()).Id);

                // The model is prepared from the current cart and shipping address, then
                // SetDefaultShippingOptionAsync picks the option from it.
                var shippingMethodModel = await _checkoutModelFactory.PrepareShippingMethodModelAsync(cart, await _customerService.GetCustomerShippingAddressAsync(await _workContext.GetCurrentCustomerAsync()));
                await SetDefaultShippingOptionAsync(shippingMethodModel);
            }
        }

        #region Json post methods

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> CalculateEstimateShipping([FromBody]CalculateEstimateShippingResultModel model)
        {
            // Validation errors are collected before returning, so a request with an empty zip and
            // CountryId 0 gets both messages in one response.
            var estimateShippingModel = new EstimateShippingResultModel();
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart,
                (await _storeContext.GetCurrentStoreAsync()).Id);

            if (string.IsNullOrEmpty(model.ZipPostalCode))
            {
                estimateShippingModel.Errors.Add(await _localizationService.GetResourceAsync("ShoppingCart.EstimateShipping.ZipPostalCode.Required"));
            }

            // A null CountryId and a zero CountryId are both treated as no country chosen.
            if (model.CountryId == null || model.CountryId == 0)
            {
                estimateShippingModel.Errors.Add(await _localizationService.GetResourceAsync("ShoppingCart.EstimateShipping.Country.Required"));
            }

            if (estimateShippingModel.Errors.Count > 0)
                return CamelCaseJson(estimateShippingModel);

            // Only country, state and zip are copied into the factory's model; the trailing false
            // is passed as the factory's boolean flag.
            estimateShippingModel = await _shoppingCartModelFactory.PrepareEstimateShippingResultModelAsync(cart,
                new EstimateShippingModel()
                {
                    CountryId = model.CountryId,
                    StateProvinceId = model.StateProvinceId,
                    ZipPostalCode = model.ZipPostalCode
                }, false);

            return CamelCaseJson(estimateShippingModel);
        }

        [HttpGet]
        public JsonResult GetShippingMethods(int countryId = 0)
        {
            // countryId defaults to 0 when the query string has none; PrepareShippingMethods
            // decides what that means.
            var result = PrepareShippingMethods(countryId);
            return CamelCaseJson(result);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> UpdateShippingMethod([FromBody] UpdateShippingMethodModel model)
        {
            // A null system name makes this a no-op that still returns a null JSON body.
            if (model.ShippingMethodSystemName != null)
            {
                var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart,
                    (await _storeContext.GetCurrentStoreAsync()).Id);

                var offeredShippingOptions = await _genericAttributeService
                    .GetAttributeAsync<List<ShippingOption>>(await _workContext.GetCurrentCustomerAsync(),
                        NopCustomerDefaults.OfferedShippingOptionsAttribute, (await _storeContext.GetCurrentStoreAsync()).Id);

                List<ShippingOption> shippingOptions;
                // With no cached offered options, the shipping service is asked again for options
                // from only the requested method. Otherwise the cached list is filtered by system
                // name, ignoring case.
                if (offeredShippingOptions == null || offeredShippingOptions.Count == 0)
                {
                    var shippingOptionsResponse = await _shippingService.GetShippingOptionsAsync(
                        cart, await _customerService.GetCustomerShippingAddressAsync(await _workContext.GetCurrentCustomerAsync()),
                        await _workContext.GetCurrentCustomerAsync(), model.ShippingMethodSystemName, (await _storeContext.GetCurrentStoreAsync()).Id);
                    shippingOptions = shippingOptionsResponse.ShippingOptions.ToList();
                }
                else
                    shippingOptions = offeredShippingOptions
                        .Where(x => x.ShippingRateComputationMethodSystemName
                                        .Equals(model.ShippingMethodSystemName, StringComparison.InvariantCultureIgnoreCase)).ToList();

                // The option is picked by display name, ignoring case. For example, with cached
                // options Ground (system name A) and Next Day (system name B), a request for "b"
                // and "next day" selects Next Day.
                var selectedShippingOption = shippingOptions
                    .Find(so => !String.IsNullOrEmpty(so.Name)
                                && so.Name.Equals(model.SelectedName, StringComparison.InvariantCultureIgnoreCase));
                // An unknown name throws instead of returning an error, so the selected shipping
                // option is left as it was.
                if (selectedShippingOption == null)
                    throw new Exception("Selected shipping method can't be loaded");

                await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute, selectedShippingOption,
                    (await _storeContext.GetCurrentStoreAsync()).Id);
            }

            return CamelCaseJson(null);
        }

        [HttpGet]
        public JsonResult GetPaymentMethods(int countryId = 0)
        {
            var result = PreparePaymentMethods(countryId);
            return CamelCaseJson(result);
        }

        /// <summary>
        /// Saves "true" under the key and then null under the same key, so the customer ends with
        /// no such attribute, while two writes pass through the generic attribute service for this
        /// store.
        /// </summary>
        private async Task ClearCustomerGenericAttributesCacheAsync()
        {
            await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                "ClearGenericAttributeCache", "true", (await _storeContext.GetCurrentStoreAsync()).Id);

            await _genericAttributeService.SaveAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(),
                "ClearGenericAttributeCache", null, (await _storeContext.GetCurrentStoreAsync()).Id);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> UpdatePaymentMethod([FromBody] UpdatePaymentMethodModel model)
        {
            // Any non-null name, empty included, is stored unchanged; a null name leaves the
            // earlier payment choice in place.
            if (model.PaymentMethodSystemName != null)
            {
                await _genericAttributeService.SaveAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedPaymentMethodAttribute,
                    model.PaymentMethodSystemName, (await _storeContext.GetCurrentStoreAsync()).Id);
            }

            return CamelCaseJson(null);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> UseRewardPoints([FromBody] UseRewardPointsModel model)
        {
            // With reward points disabled, the request is ignored and the same null JSON body is
            // returned, so the caller cannot tell the two cases apart.
            if (_rewardPointsSettings.Enabled)
            {
                await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.UseRewardPointsDuringCheckoutAttribute, model.UseRewardPoints, (await _storeContext.GetCurrentStoreAsync()).Id);
            }

            return CamelCaseJson(null);
        }

        #region Cart Section

        [HttpGet]
        public async Task<JsonResult> GetShoppingCartItems()
        {
            // The cart items come from the same order summary model that GetCheckoutAttributes
            // uses.
            var cartSummaryModel = await PrepareOrderSummaryModelAsync();

            return CamelCaseJson(cartSummaryModel);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> UpdateShoppingCartItem([FromBody] ShoppingCartItemModel model)
        {
            // The item is looked up only in the current customer's cart for this store, so an id
            // from another cart or wishlist is not found.
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart,
               (await _storeContext.GetCurrentStoreAsync()).Id);
            var cartItem = cart.FirstOrDefault(x => x.Id == model.CartItemId);

            // An unknown item id returns an empty warning list rather than an error.
            IList<string> warnings = new List<string>();
            if (cartItem != null)
            {
                // Attributes, entered price and rental dates are passed back unchanged from the
                // stored item, so only the quantity changes; the trailing false is the service's
                // reset-checkout-data flag.
                warnings = await _shoppingCartService.UpdateShoppingCartItemAsync(await _workContext.GetCurrentCustomerAsync(),
                        cartItem.Id, cartItem.AttributesXml, cartItem.CustomerEnteredPrice,
                        cartItem.RentalStartDateUtc, cartItem.RentalEndDateUtc,
                        model.CartItemQuantity, false);
            }

            return CamelCaseJson(warnings);
        }

        #endregion

        #region Checkout Attributes

        /// <summary>
        /// Action for getting checkout attributes on one page checkout page (Include calculating discounts etc...)
        /// </summary>
        /// <returns>Returns array of checkout attributes</returns>
        [HttpGet, IgnoreAntiforgeryToken]
        public async Task<JsonResult> GetCheckoutAttributes()
        {
            // The whole order summary is built and only its CheckoutAttributes list is returned.
            var checkoutAttributes = (await PrepareOrderSummaryModelAsync()).CheckoutAttributes;

            return CamelCaseJson(checkoutAttributes);
        }

        /// <summary>
        /// Action for checkout attributes update on one page checkout page
        /// </summary>
        /// <returns></returns>
        [HttpPost, IgnoreAntiforgeryToken]
        public async Task<JsonResult> UpdateCheckoutAttributes(IFormCollection form)
        {
            // A null form returns a null JSON body without saving anything.
            if (form == null)
                return CamelCaseJson(null);

            //save checkout attributes
            await ParseAndSaveCheckoutAttributesAsync(null, form);

            // The cast assumes CheckoutAttributeChange returns a JsonResult; any other result type
            // would raise InvalidCastException.
            return (JsonResult)await CheckoutAttributeChange(form, false);
        }

        #endregion

        /// <summary>
        /// Action for apply discount code on one page checkout page
        /// </summary>
        /// <returns></returns>
        [HttpPost, IgnoreAntiforgeryToken]
        public async Task<JsonResult> ApplyDiscountCode([FromBody] DiscountCodeModel model)
        {
            // The code is trimmed before lookup and validation, so " SAVE10 " is handled as
            // "SAVE10".
            if (model.DiscountCouponCode != null)
                model.DiscountCouponCode = model.DiscountCouponCode.Trim();

            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart,
                (await _storeContext.GetCurrentStoreAsync()).Id);

            // A fresh cart model is used only to carry the discount box messages back to the
            // caller.
            var shoppingCartModel = new ShoppingCartModel();
            if (!string.IsNullOrWhiteSpace(model.DiscountCouponCode))
            {
                //we find even hidden records here. this way we can display a user-friendly message if it's expired
                var discounts = (await _discountService.GetAllDiscountsAsync(couponCode: model.DiscountCouponCode, showHidden: true))
                    .Where(d => d.RequiresCouponCode)
                    .ToList();
                // Discounts that do not require a coupon are dropped, so a code that matches only
                // those is reported as a wrong discount.
                if (discounts.Any())
                {
                    var userErrors = new List<string>();
                    // AnyAsync stops at the first valid discount, so errors are collected only
                    // from the discounts checked before it. With no valid discount, the errors of
                    // all checked discounts are kept.
                    if (await discounts.WhereAwait(async discount => 
                    {
                        var validationResult = await _discountService.ValidateDiscountAsync(discount, await _workContext.GetCurrentCustomerAsync(), new[] { model.DiscountCouponCode });
                        userErrors.AddRange(validationResult.Errors);

                        return validationResult.IsValid;
                    }).AnyAsync())
                    {
                        //valid
                        await _customerService.ApplyDiscountCouponCodeAsync(await _workContext.GetCurrentCustomerAsync(), model.DiscountCouponCode);
                        // The coupon is applied once to the customer, even if several discounts
                        // share the code.
                        shoppingCartModel.DiscountBox.Messages.Add(await _localizationService.GetResourceAsync("ShoppingCart.DiscountCouponCode.Applied"));
                        shoppingCartModel.DiscountBox.IsApplied = true;
                    }
                    else
                    {
                        // User errors replace the message list outright; the general text is used
                        // only when validation gave no errors at all.
                        if (userErrors.Any())
                            //some user errors
                            shoppingCartModel.DiscountBox.Messages = userErrors;
                        else
                            //general error text
                            shoppingCartModel.DiscountBox.Messages.Add(await _localizationService.GetResourceAsync("ShoppingCart.DiscountCouponCode.WrongDiscount"));
                    }
                }
                else
                    //discount cannot be found
                    shoppingCartModel.DiscountBox.Messages.Add(await _localizationService.GetResourceAsync("ShoppingCart.DiscountCouponCode.WrongDiscount"));
            }
            else
                //empty coupon code
                shoppingCartModel.DiscountBox.Messages.Add(await _localizationService.GetResourceAsync("ShoppingCart.DiscountCouponCode.WrongDiscount"));

            // The cart model is filled from the current cart after the coupon step, but only its
            // DiscountBox is sent back.
            await PrepareShoppingCartModelAsync(shoppingCartModel, cart, true, false, false);

            return CamelCaseJson(shoppingCartModel.DiscountBox);
        }

        #endregion

        #endregion

    }
}
