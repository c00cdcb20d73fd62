/*
 * Builds the JSON data for a one-page checkout and places the order from one posted form.
 * GetCheckoutData gathers the cart, saved addresses, order summary, shipping and payment methods,
 * configuration and totals into one camel-cased object. ConfirmOrder first checks the
 * request-attempt limit, then collects every validation error in one list and returns them
 * together, saving addresses and placing the order only when the list is empty. It reads the
 * selected payment method, shipping option and checkout attributes from the customer's per-store
 * generic attributes, so these must be stored before it is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Shipping;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Services.Shipping;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Common;
using Nop.Web.Models.ShoppingCart;

using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Managers;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        /// <summary>
        /// Gathers everything the checkout page needs in one response. A section that doesn't
        /// apply, such as shipping addresses or shipping methods for a cart that needs no shipping,
        /// stays an empty model instead of being left out.
        /// </summary>
        public async Task<JsonResult> GetCheckoutData()
        {
            //get the cart
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(),
                ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            // This one result controls both whether shipping addresses are loaded and whether
            // shipping methods are prepared below.
            var cartRequiresShipping = await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart);

            var customerBillingAddresses = await PrepareBillingCustomerAddressesAsync();

            // Starts as an empty dictionary rather than null, so the ContainsKey check further
            // down still works when the cart needs no shipping.
            var customerShippingAddresses = new Dictionary<string, object>();

            if (cartRequiresShipping)
            {
                customerShippingAddresses = await PrepareShippingCustomerAddressesAsync();
            }

            var orderSummary = await PrepareOrderSummaryModelAsync();

            // The configured default country is kept unless the billing data has a
            // "BillingAddress" entry with a positive CountryId. For example, a CountryId of 7
            // replaces the default, while null or 0 keeps it.
            var countryId = this._realOnePageCheckoutSettings.DefaultBillingCountryId;
            if (customerBillingAddresses.ContainsKey("BillingAddress"))
            {
                var billingCountryId = ((AddressModelnorveRia)customerBillingAddresses["BillingAddress"]).CountryId;
                if (billingCountryId != null && billingCountryId > 0)
                {
                    countryId = billingCountryId.Value;
                }
            }

            // Uses the same rule as billing, but starts from the default shipping country and
            // looks at the "ShippingAddress" entry.
            var shippingCountryId = this._realOnePageCheckoutSettings.DefaultShippingCountryId;
            if (customerShippingAddresses.ContainsKey("ShippingAddress"))
            {
                var addressCountryId = ((AddressModelnorveRia)customerShippingAddresses["ShippingAddress"]).CountryId;
                if (addressCountryId != null && addressCountryId > 0)
                {
                    shippingCountryId = addressCountryId.Value;
                }
            }

            // When no shipping is required, this empty model is what gets serialized, and the
            // ShippingMethods count passed to PrepareConfigurationAsync is read from it.
            var shippingMethods = new CheckoutShippingMethodModel();
            if (cartRequiresShipping)
            {
                shippingMethods = PrepareShippingMethods(shippingCountryId);
            }

            // Payment methods are prepared for the billing country, while shipping methods use the
            // shipping country.
            var paymentMethods = PreparePaymentMethods(countryId);

            var configuration = await PrepareConfigurationAsync(cart, shippingMethods.ShippingMethods.Count);
            var orderTotals = await PrepareOrderTotalsModelAsync(null, true);

            var estimateShippingModel = await this._shoppingCartModelFactory.PrepareEstimateShippingModelAsync(cart, true);

            // An ExpandoObject lets EstimateShipping be left out of the JSON completely when
            // estimating is disabled, instead of being sent as null.
            dynamic data = new ExpandoObject();
            data.Configuration = configuration;
            data.BillingAddresses = customerBillingAddresses;
            data.ShippingAddresses = customerShippingAddresses;
            data.OrderSummary = orderSummary;
            data.ShippingMethods = shippingMethods;
            data.PaymentMethods = paymentMethods;
            data.OrderTotals = orderTotals;
            if (estimateShippingModel.Enabled)
            {
                data.EstimateShipping = estimateShippingModel;
            }

            return CamelCaseJson(data);
        }

        /// <summary>
        /// Returns the states of the given country as camel-cased JSON. The addSelectStateItem flag
        /// is passed through unchanged.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> GetStatesByCountryId(int countryId, bool addSelectStateItem)
        {
            return this.CamelCaseJson(await this.GetStatesByCountryIdInternalAsync(countryId, addSelectStateItem));
        }

        /// <summary>
        /// Returns JSON with success false and an errors list on validation or placement failure,
        /// or success true and a redirect URL once the order is placed.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ConfirmOrder(IFormCollection form)
        {
            #region Check attempts

            // A non-empty string means the attempt limit was hit. That response carries only
            // errors and has no success property, unlike the other failure responses.
            var check = await this._securityRequestManager.CheckAttemptsAsync();

            if (!string.IsNullOrEmpty(check))
            {
                var data = new { errors = new List<string> { check } };
                return CamelCaseJson(data);
            }

            #endregion
            #region fields

            var errorsArray = new List<string>();
            var customAttributesForBillingAddress = await form.ParseCustomAddressAttributesForAddressTypeAsync(this._addressAttributeParser, this._addressAttributeService, "billing");
            // Billing attributes are reused only when shipToSameAddress is exactly the string
            // "true". Any other value, or a missing field, parses the shipping attributes from the
            // form.
            var customAttributesForShippingAddress = form["shipToSameAddress"] == "true" ? customAttributesForBillingAddress : await form.ParseCustomAddressAttributesForAddressTypeAsync(_addressAttributeParser, _addressAttributeService, "shipping");

            // The billing model is read from the form first and may be replaced below when an
            // existing address must be used.
            var billingAddressModel = this.ExtractAddressModelFromForm(form, "billing");

            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(),
                ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            // The interval error is added without returning early, so the customer sees it
            // together with every other validation error.
            if (!await this.IsMinimumOrderPlacementIntervalValidAsync())
            {
                errorsArray.Add(await this._localizationService.GetResourceAsync("Checkout.MinOrderPlacementInterval"));
            }

            #endregion

            #region Validate billng address

            //when the "billing address" step is disabled, registered customers (or all, if anonymous checkout is not allowed) use an existing address
            var useExistingBillingAddress = _orderSettings.DisableBillingAddressCheckoutStep &&
                (!this._orderSettings.AnonymousCheckoutAllowed || !await this._customerService.IsGuestAsync(await this._workContext.GetCurrentCustomerAsync()));

            // With an existing address, the posted billing fields are not validated. The first
            // existing address is loaded, and BillingNewAddress is the fallback when there is
            // none.
            if (useExistingBillingAddress)
            {
                var billingAddressModelResult = await this._checkoutModelFactory.PrepareBillingAddressModelAsync(cart, null, true);

                if (billingAddressModelResult.ExistingAddresses.Any())
                {
                    //get current customer
                    var customer = await _workContext.GetCurrentCustomerAsync();

                    // The address is looked up by customer id and the first existing address id. A
                    // null result falls back to BillingNewAddress.
                    var lastUsedBillingAddress = await this._customerService.GetCustomerAddressAsync(customer.Id, billingAddressModelResult.ExistingAddresses.First().Id);
                    if (lastUsedBillingAddress != null)
                    {
                        // Fills the model extracted from the form in place with the stored
                        // address's values.
                        await this._addressModelFactory.PrepareAddressModelAsync(billingAddressModel, lastUsedBillingAddress, false, this._addressSettings);
                    }
                    else
                    {
                        billingAddressModel = billingAddressModelResult.BillingNewAddress;
                    }
                }
                else
                {
                    billingAddressModel = billingAddressModelResult.BillingNewAddress;
                }
            }
            else
            {
                errorsArray.AddRange(await ValidateAddressAsync(billingAddressModel, customAttributesForBillingAddress));
            }

            #endregion

            #region Validate shipping address

            // Stays null when the cart needs no shipping or the customer picks up in store.
            AddressModel shippingAddressModel = null;

            // Pickup counts only when the posted value is exactly "true".
            var pickUpInStore = form["PickupInStore"] == "true";

            if (await this._shoppingCartService.ShoppingCartRequiresShippingAsync(cart) && !pickUpInStore)
            {
                if (form["shipToSameAddress"] == "true")
                {
                    // Shares the billing model reference, so shipping also gets an existing
                    // address when one replaced the form billing address above.
                    shippingAddressModel = billingAddressModel;
                }
                else
                {
                    shippingAddressModel = this.ExtractAddressModelFromForm(form, "shipping");
                    errorsArray.AddRange(await ValidateAddressAsync(shippingAddressModel, customAttributesForShippingAddress));
                }
            }
            #endregion

            #region Payment method

            // This empty request is used for the order if no payment plugin is loaded.
            var paymentInfo = new ProcessPaymentRequest();

            // The payment method comes from the customer's stored per-store attribute, not from
            // the posted form.
            var paymentMethodSystemName = await this._genericAttributeService.GetAttributeAsync<string>(await this._workContext.GetCurrentCustomerAsync(),
                NopCustomerDefaults.SelectedPaymentMethodAttribute,
                (await this._storeContext.GetCurrentStoreAsync()).Id);

            var paymentMethod = await this._paymentPluginManager.LoadPluginBySystemNameAsync(paymentMethodSystemName);

            // A missing plugin is only an error when the cart requires the payment workflow.
            // Otherwise the order proceeds without payment info from a plugin.
            if (paymentMethod != null)
            {
                paymentInfo = await paymentMethod.GetPaymentInfoAsync(form);

                errorsArray.AddRange(await paymentMethod.ValidatePaymentFormAsync(form));
            }
            else
            {
                var paymentWorkflowRequired = await this._orderProcessingService.IsPaymentWorkflowRequiredAsync(cart);

                if (paymentWorkflowRequired)
                {
                    errorsArray.Add(
                        await this._localizationService.GetResourceAsync(
                            "ObneRia.RealOnePageCheckout.Public.NoPaymentMethodAvailable"));
                }
            }
            #endregion

            #region Check whether shipping method is required

            if (await this._shoppingCartService.ShoppingCartRequiresShippingAsync(cart))
            {
                // Only whether an option is stored is checked here, not whether it is still valid.
                var shippingOption = await this._genericAttributeService.GetAttributeAsync<ShippingOption>(
                    await this._workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute,
                    (await this._storeContext.GetCurrentStoreAsync()).Id);

                if (shippingOption == null)
                {
                    errorsArray.Add(
                        await this._localizationService.GetResourceAsync(
                            "ObneRia.RealOnePageCheckout.Public.NoShippingMethodAvailable"));
                }
            }

            #endregion

            #region Validate checkout attributes

            //validate checkout attributes
            var checkoutAttributesXml = await this._genericAttributeService.GetAttributeAsync<string>(
                await this._workContext.GetCurrentCustomerAsync(),
                NopCustomerDefaults.CheckoutAttributes,
                (await this._storeContext.GetCurrentStoreAsync()).Id);

            // Cart warnings are computed with the stored checkout attributes XML and are treated
            // the same as validation errors.
            errorsArray.AddRange(await _shoppingCartService.GetShoppingCartWarningsAsync(cart,
                checkoutAttributesXml, true));

            // The single exit for every validation error above. Nothing has been saved before this
            // point.
            if (errorsArray.Count > 0)
            {
                var jsonResult = new { success = false, errors = errorsArray };
                return CamelCaseJson(jsonResult);
            }
            #endregion

            #region Save billing and shipping address

            // Addresses are saved only after all validation passed, and before the order is placed
            // so that placement can use them.
            await this.SaveBillingAddressAsync(billingAddressModel, customAttributesForBillingAddress);

            if (await this._shoppingCartService.ShoppingCartRequiresShippingAsync(cart))
                await this.SaveShippingAddressAsync(shippingAddressModel, customAttributesForShippingAddress);
            #endregion

            #region Place order

            // The order GUID is set on the request before placement, together with the store,
            // customer and payment method ids.
            this.GenerateOrderGuid(paymentInfo);
            paymentInfo.StoreId = (await this._storeContext.GetCurrentStoreAsync()).Id;
            paymentInfo.CustomerId = (await this._workContext.GetCurrentCustomerAsync()).Id;
            // Re-reads the same stored attribute as paymentMethodSystemName above.
            paymentInfo.PaymentMethodSystemName = await this._genericAttributeService.GetAttributeAsync<string>(await this._workContext.GetCurrentCustomerAsync(),
                NopCustomerDefaults.SelectedPaymentMethodAttribute,
                (await this._storeContext.GetCurrentStoreAsync()).Id);

            var placeOrderResult = await _orderProcessingService.PlaceOrderAsync(paymentInfo);
            if (placeOrderResult.Success)
            {
                // By default the client is sent to the checkout-completed route for the new order
                // id.
                var redirectUrl = Url.RouteUrl("CheckoutCompleted", new { orderId = placeOrderResult.PlacedOrder.Id });
                if (paymentMethod != null)
                {
                    // Non-redirection methods are post-processed here right away. Redirection
                    // methods instead send the client to PostProcessPaymentAfterRedirect with the
                    // order id.
                    if (paymentMethod.PaymentMethodType != PaymentMethodType.Redirection)
                    {
                        var postProcessPaymentRequest = new PostProcessPaymentRequest
                        {
                            Order = placeOrderResult.PlacedOrder
                        };
                        await this._paymentService.PostProcessPaymentAsync(postProcessPaymentRequest);
                    }
                    else
                    {
                        redirectUrl = Url.Action("PostProcessPaymentAfterRedirect", "RealOnePageCheckout",
                            new { orderId = placeOrderResult.PlacedOrder.Id });
                    }
                }

                var result = new
                {
                    success = true,
                    redirect = redirectUrl,
                };

                //reset the "checkout started but not completed" flag
                await this._genericAttributeService.SaveAttributeAsync<string>(await this._workContext.GetCurrentCustomerAsync(), "CheckOutStartedButNotCompleted", null, (await this._storeContext.GetCurrentStoreAsync()).Id);

                // The attempt counter is reset only after a successful placement, so validation
                // and placement failures still count toward the limit.
                await this._securityRequestManager.ResetAttemptsAsync();

                return CamelCaseJson(result);
            }

            // Placement errors come from the order processing service. The addresses saved above
            // stay saved.
            var jsonErrors = new { success = false, errors = placeOrderResult.Errors };
            return CamelCaseJson(jsonErrors);

            #endregion
        }
    }
}
