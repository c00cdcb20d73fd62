/*
 * Builds what the one-page checkout shows and saves: the payment method list with reward points
 * and fees, the order summary cart, and the customer's billing and shipping addresses posted from
 * one form. Posted addresses are read by prefixed field name in ExtractAddressModelFromForm and
 * checked in ValidateAddressAsync. SaveBillingAddressAsync and SaveShippingAddressAsync then reuse
 * a matching address-book entry, or insert one, through GetOrSaveAddressInAddressBookAsync before
 * pointing the customer at it. Customer and store are fetched from the work and store contexts
 * inside each method that needs them. The selected payment method and temporary address ids are
 * read from generic attributes on the customer, so results depend on what earlier requests stored
 * there.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Factories;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Common;
using ObneRia.Nop.Framework.Helpers;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.ShoppingCart;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Methods

        /// <summary>
        /// Builds the payment step for the given country, which is passed to plugin loading so that
        /// only methods allowed there are listed. An empty cart returns a model with no methods and
        /// no reward points.
        /// </summary>
        private async Task<CheckoutPaymentMethodModel> PreparePaymentMethodsModelAsync(int countryId)
        {
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            var paymentMethodModel = new CheckoutPaymentMethodModel();
            if (!cart.Any())
            {
                return paymentMethodModel;
            }

            // Reward points are offered only when the feature is enabled and the cart is not
            // recurring.
            if (_rewardPointsSettings.Enabled && !await _shoppingCartService.ShoppingCartIsRecurringAsync(cart))
            {
                var rewardPointsBalance = await _rewardPointService.GetRewardPointsBalanceAsync((await _workContext.GetCurrentCustomerAsync()).Id,
                    (await _storeContext.GetCurrentStoreAsync()).Id);

                // The total is computed with reward points applied and without the payment method
                // fee. Only the redeemed points and their money value are kept, and they show what
                // the points could cover on this cart.
                var (_, _, _, _, redeemedRewardPoints, redeemedRewardPointsAmount) = await _orderTotalCalculationService.GetShoppingCartTotalAsync(cart, true, false);

                // The reward points block is shown only when the points would actually reduce the
                // total and the balance meets the minimum required for use.
                if (redeemedRewardPointsAmount > decimal.Zero && _orderTotalCalculationService.CheckMinimumRewardPointsToUseRequirement(rewardPointsBalance))
                {
                    paymentMethodModel.DisplayRewardPoints = true;
                    paymentMethodModel.RewardPointsToUseAmount = await _priceFormatter.FormatPriceAsync(redeemedRewardPointsAmount, true, false);
                    paymentMethodModel.RewardPointsToUse = redeemedRewardPoints;
                    paymentMethodModel.RewardPointsBalance = rewardPointsBalance;
                    // Restores the customer's earlier use-points choice for this store, so the
                    // checkbox keeps its state across reloads.
                    paymentMethodModel.UseRewardPoints = await _genericAttributeService.GetAttributeAsync<bool>((await _workContext.GetCurrentCustomerAsync()),
                        NopCustomerDefaults.UseRewardPointsDuringCheckoutAttribute, (await _storeContext.GetCurrentStoreAsync()).Id);
                }
            }

            // Payment methods are listed only when the cart needs a payment step; otherwise the
            // model keeps just the reward points data.
            if (await _orderProcessingService.IsPaymentWorkflowRequiredAsync(cart))
            {
                // Only Standard and Redirection methods are kept, and any method that hides itself
                // for this cart is dropped.
                var boundPaymentMethods = await (await _paymentPluginManager
                    .LoadActivePluginsAsync(await _workContext.GetCurrentCustomerAsync(), (await _storeContext.GetCurrentStoreAsync()).Id, countryId))
                    .Where(pm => pm.PaymentMethodType == PaymentMethodType.Standard || pm.PaymentMethodType == PaymentMethodType.Redirection)
                    .WhereAwait(async pm => !await pm.HidePaymentMethodAsync(cart)).ToListAsync();

                foreach (var pm in boundPaymentMethods)
                {
                    // A recurring cart skips methods that do not support recurring payments.
                    if (await _shoppingCartService.ShoppingCartIsRecurringAsync(cart) &&
                        pm.RecurringPaymentType == RecurringPaymentType.NotSupported)
                    {
                        continue;
                    }

                    var pmModel = new CheckoutPaymentMethodModel.PaymentMethodModel
                    {
                        Name = await _localizationService.GetLocalizedFriendlyNameAsync(pm, (await _workContext.GetWorkingLanguageAsync()).Id),
                        PaymentMethodSystemName = pm.PluginDescriptor.SystemName,
                        LogoUrl = await _paymentPluginManager.GetPluginLogoUrlAsync(pm),
                        Description = !_paymentSettings.ShowPaymentMethodDescriptions ? string.Empty : await pm.GetPaymentMethodDescriptionAsync()
                    };

                    //payment method additional fee
                    var paymentMethodAdditionalFee = await _paymentService.GetAdditionalHandlingFeeAsync(cart, pm.PluginDescriptor.SystemName);
                    // The handling fee goes through the tax service for this customer. The result
                    // is in the primary store currency and is converted to the working currency on
                    // the next line.
                    var (rateBase, _) = await _taxService.GetPaymentMethodAdditionalFeeAsync(paymentMethodAdditionalFee, await _workContext.GetCurrentCustomerAsync());
                    var rate = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(rateBase, await _workContext.GetWorkingCurrencyAsync());
                    // A zero or negative converted fee leaves Fee unset, so no fee text is shown
                    // for that method.
                    if (rate > decimal.Zero)
                        pmModel.Fee = await _priceFormatter.FormatPaymentMethodAdditionalFeeAsync(rate, true);

                    // Methods that skip payment info get an empty string, so every method still
                    // carries a PaymentInfo entry.
                    string paymentInfo = string.Empty;
                    if (!pm.SkipPaymentInfo)
                    {
                        var paymentInfoModel = await _checkoutModelFactory.PreparePaymentInfoModelAsync(pm);
                        // The method's info form is rendered to HTML on the server and trimmed, so
                        // the client can show it without another request.
                        paymentInfo = (await RenderPartialViewToStringAsync("PaymentMethodInfo", paymentInfoModel)).Trim();
                    }

                    pmModel.CustomProperties.Add("PaymentInfo", paymentInfo);
                    // The numeric fee is kept next to the formatted Fee so client code can use the
                    // amount.
                    pmModel.CustomProperties.Add("AdditionalFee", rate);

                    paymentMethodModel.PaymentMethods.Add(pmModel);
                }


                // Preselects the method saved on the customer for this store, matching system
                // names case-insensitively.
                var selectedPaymentMethodSystemName = await _genericAttributeService.GetAttributeAsync<string>(
                    (await _workContext.GetCurrentCustomerAsync()),
                    NopCustomerDefaults.SelectedPaymentMethodAttribute, (await _storeContext.GetCurrentStoreAsync()).Id);

                if (!string.IsNullOrEmpty(selectedPaymentMethodSystemName))
                {
                    var paymentMethodToSelect = paymentMethodModel.PaymentMethods
                        .FirstOrDefault(pm => pm.PaymentMethodSystemName
                            .Equals(selectedPaymentMethodSystemName, StringComparison.InvariantCultureIgnoreCase));
                    if (paymentMethodToSelect != null)
                    {
                        paymentMethodToSelect.Selected = true;
                    }
                }

                // When nothing is selected, because no name was saved or the saved method is no
                // longer listed, the first method is chosen. It is also saved to the customer so
                // later steps read the same choice. An empty list leaves nothing selected.
                if (!paymentMethodModel.PaymentMethods.Any(so => so.Selected))
                {
                    var defaultChosenPaymentMethod = paymentMethodModel.PaymentMethods.FirstOrDefault();
                    if (defaultChosenPaymentMethod != null)
                    {
                        await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                            NopCustomerDefaults.SelectedPaymentMethodAttribute,
                            defaultChosenPaymentMethod.PaymentMethodSystemName, (await _storeContext.GetCurrentStoreAsync()).Id);
                        defaultChosenPaymentMethod.Selected = true;
                    }
                }
            }

            return paymentMethodModel;
        }

        /// <summary>
        /// Builds the editable cart summary without checking checkout attributes, then adds each
        /// item's product page URL under ProductUrl, built from the item's SeName.
        /// </summary>
        [NonAction]
        private async Task<ShoppingCartModel> PrepareOrderSummaryModelAsync()
        {
            //get cart
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            //model
            var model = new ShoppingCartModel();
            await PrepareShoppingCartModelAsync(model, cart, true, false);

            foreach (var item in model.Items)
                item.CustomProperties.Add("ProductUrl", Url.RouteUrl("Product", new { SeName = item.ProductSeName }));

            return model;
        }

        /// <summary>
        /// Any addressType other than "billing", compared case-insensitively, updates the shipping
        /// address. The address is changed in place, so the customer must already have one of that
        /// type. The state is cleared because the old one belongs to the old country.
        /// </summary>
        [NonAction]
        private async Task ChangeCountryIdAsync(int? countryId, string addressType)
        {
            var customer = await _workContext.GetCurrentCustomerAsync();

            if (addressType.ToLowerInvariant() == "billing")
            {
                var billingAddress = await _customerService.GetCustomerBillingAddressAsync(customer);

                billingAddress.CountryId = countryId;
                billingAddress.StateProvinceId = null;
                await _addressService.UpdateAddressAsync(billingAddress);
            }
            else
            {
                var shippingAddress = await _customerService.GetCustomerShippingAddressAsync(customer);

                shippingAddress.CountryId = countryId;
                shippingAddress.StateProvinceId = null;
                await _addressService.UpdateAddressAsync(shippingAddress);
            }
        }

        /// <summary>
        /// Joins the name with the enabled, non-empty parts into one line. For example, first name
        /// "A", last name "B", city "C", zip "123" gives "A B, C 123". The zip follows a space
        /// rather than a comma, and the country is skipped when it is only whitespace.
        /// </summary>
        [NonAction]
        private string BuildFullAddress(AddressModel address)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} {1}", address.FirstName, address.LastName);
            if (address.StreetAddressEnabled && !string.IsNullOrEmpty(address.Address1)) sb.AppendFormat(", {0}", address.Address1);
            if (address.CityEnabled && !string.IsNullOrEmpty(address.City)) sb.AppendFormat(", {0}", address.City);
            if (address.CountyEnabled && !string.IsNullOrEmpty(address.County)) sb.AppendFormat(", {0}", address.County);
            if (address.StateProvinceEnabled && !string.IsNullOrEmpty(address.StateProvinceName)) sb.AppendFormat(", {0}", address.StateProvinceName);
            if (address.ZipPostalCodeEnabled && !string.IsNullOrEmpty(address.ZipPostalCode)) sb.AppendFormat(" {0}", address.ZipPostalCode);
            if (address.CountryEnabled && !string.IsNullOrWhiteSpace(address.CountryName)) sb.AppendFormat(", {0}", address.CountryName);

            return sb.ToString();
        }

        /// <summary>
        /// Returns every message from the standard address validator and from custom address
        /// attribute parsing. An empty result means the address passed. Custom attributes are
        /// checked only when the string is non-empty.
        /// </summary>
        [NonAction]
        private async Task<IEnumerable<string>> ValidateAddressAsync(AddressModel model, string customAttributes)
        {
            var addressValidator = new global::Nop.Web.Validators.Common.AddressValidator(_localizationService, _stateProvinceService, _addressSettings, _customerSettings);
            var validationResult = addressValidator.Validate(model);
            var warnings = new List<string>();
            if (!validationResult.IsValid)
            {
                foreach (var error in validationResult.Errors) warnings.Add(error.ErrorMessage);
            }

            if (!string.IsNullOrEmpty(customAttributes))
            {
                foreach (var error in await _addressAttributeParser.GetAttributeWarningsAsync(customAttributes))
                    warnings.Add(error);
            }

            return warnings;
        }

        /// <summary>
        /// Fields are read as prefix plus field name, for example "billingCity" or "shippingCity".
        /// A country or state value that is missing or not an integer becomes null. All other
        /// fields are copied as posted.
        /// </summary>
        [NonAction]
        private AddressModel ExtractAddressModelFromForm(IFormCollection form, string addressType = "billing")
        {
            int? countryId = null;
            int countryValue;
            if (int.TryParse(form[addressType + "Country"], out countryValue))
                countryId = countryValue;

            int? stateProvinceId = null;
            int stateProvinceValue;
            if (int.TryParse(form[addressType + "StateProvince"], out stateProvinceValue))
                stateProvinceId = stateProvinceValue;

            return new AddressModel
            {
                FirstName = form[addressType + "FirstName"],
                LastName = form[addressType + "LastName"],
                Email = form[addressType + "Email"],
                Company = form[addressType + "Company"],
                CountryId = countryId,
                StateProvinceId = stateProvinceId,
                City = form[addressType + "City"],
                County = form[addressType + "County"],
                Address1 = form[addressType + "Address1"],
                Address2 = form[addressType + "Address2"],
                ZipPostalCode = form[addressType + "ZipPostalCode"],
                PhoneNumber = form[addressType + "PhoneNumber"],
                FaxNumber = form[addressType + "FaxNumber"]
            };
        }

        /// <summary>
        /// Sets the customer's billing address to a matching existing address, or to a newly
        /// inserted one, and saves the customer.
        /// </summary>
        [NonAction]
        private async Task SaveBillingAddressAsync(AddressModel model, string customAttributes)
        {
            var billingAddress = await GetOrSaveAddressInAddressBookAsync(model, customAttributes);

            var customer = await _workContext.GetCurrentCustomerAsync();
            customer.BillingAddressId = billingAddress.Id;
            await _customerService.UpdateCustomerAsync(customer);
        }

        [NonAction]
        private async Task SaveShippingAddressAsync(AddressModel model, string customAttributes)
        {
            if (model == null)
            {
                // We don't have to update the shipping address to null, or remove it.
                // If the shipping address is null, that means it is hidden in the shipping address section, and in such cases, we should not change it.

                return;
            }

            // Reached only with a model, so a hidden shipping section never clears the customer's
            // shipping address.
            var shippingAddress = await GetOrSaveAddressInAddressBookAsync(model, customAttributes);

            var customer = await _workContext.GetCurrentCustomerAsync();
            customer.ShippingAddressId = shippingAddress.Id;
            await _customerService.UpdateCustomerAsync(customer);
        }

        /// <summary>
        /// Looks for an identical entry in the customer's address book and returns it, or inserts
        /// the model as a new address linked to the customer. The temporary billing and shipping
        /// addresses are left out of the search, so they are never reused as permanent entries. A
        /// missing attribute reads as 0, which excludes no real address.
        /// </summary>
        [NonAction]
        private async Task<Address> GetOrSaveAddressInAddressBookAsync(AddressModel model, string customAttributes)
        {
            var currentCustomer = await _workContext.GetCurrentCustomerAsync();
            var currentStore = await _storeContext.GetCurrentStoreAsync();

            var tempBillingAddressId = await _genericAttributeService.GetAttributeAsync<int>(currentCustomer, temporaryBillingAddressKey);
            var tempShippingAddressId = await _genericAttributeService.GetAttributeAsync<int>(currentCustomer, temporaryShippingAddressKey);

            var exisitingAddresses = await _customerService.GetAddressesByCustomerIdAsync(currentCustomer.Id);
            var address = _addressService.FindAddress(
                exisitingAddresses.Where(x => x.Id != tempBillingAddressId && x.Id != tempShippingAddressId).ToList(),
                model.FirstName, model.LastName, model.PhoneNumber,
                model.Email, model.FaxNumber, model.Company,
                model.Address1, model.Address2, model.City, model.County,
                model.StateProvinceId, model.ZipPostalCode,
                model.CountryId, customAttributes);

            if (address == null)
            {
                address = model.ToEntity();
                address.CustomAttributes = customAttributes;
                // The custom attributes string is stored as given. It must match exactly for
                // FindAddress to reuse this address on a later save.
                address.CreatedOnUtc = DateTime.UtcNow;

                // Some validation.
                if (address.CountryId == 0) address.CountryId = null;
                // A zero id from the model would not point to a real country or state, so it is
                // stored as null.
                if (address.StateProvinceId == 0) address.StateProvinceId = null;

                // The address is inserted first so it has an Id before it is linked to the
                // customer and before callers use that Id.
                await _addressService.InsertAddressAsync(address);
                await _customerService.InsertCustomerAddressAsync(currentCustomer, address);
            }

            return address;
        }

        /// <summary>
        /// Returns true when the interval setting is 0, which turns the check off, or when the
        /// customer has no order in this store. Otherwise the first order the search returns must
        /// be older than the interval. With a 30-second interval, an order 20 seconds old gives
        /// false, and so does one exactly 30 seconds old, because the comparison is strict.
        /// </summary>
        private async Task<bool> IsMinimumOrderPlacementIntervalValidAsync()
        {
            if (_orderSettings.MinimumOrderPlacementInterval == 0)
                return true;

            var lastOrder = (await _orderService.SearchOrdersAsync(storeId: (await _storeContext.GetCurrentStoreAsync()).Id,
                    customerId: (await _workContext.GetCurrentCustomerAsync()).Id, pageSize: 1)).FirstOrDefault();

            return lastOrder == null || (DateTime.UtcNow - lastOrder.CreatedOnUtc).TotalSeconds > _orderSettings.MinimumOrderPlacementInterval;
        }

        private async Task PrepareShoppingCartModelAsync(ShoppingCartModel model,
            IList<ShoppingCartItem> cart, bool isEditable = true,
            bool validateCheckoutAttributes = false,
            bool prepareAndDisplayOrderReviewData = false)
        {
            // The factory fills the passed model in place. The flags below are then added to its
            // checkout attributes.
            var preparedShoppingCartModel = await _shoppingCartModelFactory.PrepareShoppingCartModelAsync(model, cart, isEditable, validateCheckoutAttributes,
                prepareAndDisplayOrderReviewData);

            // Shippable checkout attributes are excluded when the cart needs no shipping, so
            // attributes not in this list get no enabled flag.
            var checkoutAttributes = await _checkoutAttributeService.GetAllCheckoutAttributesAsync((await _storeContext.GetCurrentStoreAsync()).Id,
                    !await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart));

            // The customer's chosen checkout attribute values for this store are the input for
            // each attribute's condition check.
            var checkoutAttributesXml = await _genericAttributeService.GetAttributeAsync<string>((await _workContext.GetCurrentCustomerAsync()),
                NopCustomerDefaults.CheckoutAttributes, (await _storeContext.GetCurrentStoreAsync()).Id);

            //Save the conditional attribute data in custom properties so we don't have unnecessary load on the client unecessariliy.
            foreach (var checkoutAttribute in model.CheckoutAttributes)
            {
                // Matches each attribute in the model to its entity by Id. A model attribute with
                // no match is left without the flag.
                var attribute = checkoutAttributes.FirstOrDefault(x => x.Id == checkoutAttribute.Id);
                if (attribute != null)
                {
                    var conditionMet = await _checkoutAttributeParser.IsConditionMetAsync(attribute, checkoutAttributesXml);
                    // A null result means the attribute has no condition, so it is enabled. Only a
                    // condition that evaluates to false disables it.
                    if (conditionMet == null || (conditionMet != null && conditionMet.Value))
                        checkoutAttribute.CustomProperties.Add("enabled", true);
                    else
                        checkoutAttribute.CustomProperties.Add("enabled", false);
                }
            }
        }
        #endregion
    }
}
