/*
 * Handles the checkout page's JSON calls for removing discount coupons, applying and removing gift
 * cards and reading order totals, plus private setup helpers that prepare a customer's checkout
 * state. Each JSON action loads the current customer's shopping cart for the current store,
 * changes the coupon or gift card codes stored on the customer, then rebuilds a ShoppingCartModel
 * through PrepareShoppingCartModelAsync and returns only the box the client needs. InitAsync runs
 * its steps in a fixed order: blank the temporary shipping and billing addresses, reset checkout
 * data, then fill in a default shipping option and default checkout attributes, and drop coupon
 * codes that match no discount. The temporary addresses are tracked per customer through generic
 * attributes, so repeated initialisation reuses the same address rows instead of creating new
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Core.Domain.Vendors;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using Nop.Web.Models.ShoppingCart;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Services;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> RemoveDiscountCode([FromBody] DiscountCodeModel model)
        {
            // The cart is loaded before the coupon is removed, but the model is built afterwards,
            // so the returned discount box reflects the removal.
            var shoppingCart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            var shoppingCartModel = new ShoppingCartModel();
            var discount = await _discountService.GetDiscountByIdAsync(model.DiscountId);

            // An unknown discount id removes nothing; the current discount box is still rebuilt
            // and returned.
            if (discount != null)
            {
                // Removal goes by the discount's coupon code, not by its id, because applied
                // coupons are stored on the customer as codes.
                await _customerService.RemoveDiscountCouponCodeAsync(await _workContext.GetCurrentCustomerAsync(), discount.CouponCode);
            }

            await PrepareShoppingCartModelAsync(shoppingCartModel, shoppingCart, true, false, false);
            return CamelCaseJson(shoppingCartModel.DiscountBox);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> ApplyGiftCard([FromBody] GiftCardCodeModel model)
        {
            if (model.GiftCardCouponCode != null)
            {
                // Trimming lets a pasted code with stray spaces still match; a null code is left
                // null and later treated like a blank one.
                model.GiftCardCouponCode = model.GiftCardCouponCode.Trim();
            }

            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            var shoppingCartModel = new ShoppingCartModel();

            // Gift cards are refused for recurring (autoship) carts before the code is even looked
            // up.
            if (!await _shoppingCartService.ShoppingCartIsRecurringAsync(cart))
            {
                if (!string.IsNullOrWhiteSpace(model.GiftCardCouponCode))
                {
                    // Only the first gift card found with this code is checked, so duplicate codes
                    // resolve to whichever one the service returns first.
                    var giftCard = (await _giftCardService.GetAllGiftCardsAsync(giftCardCouponCode: model.GiftCardCouponCode)).FirstOrDefault();
                    var isGiftCardValid = giftCard != null && await _giftCardService.IsGiftCardValidAsync(giftCard);
                    if (isGiftCardValid)
                    {
                        // The code is written to the customer and then saved, so the following
                        // model preparation and later requests see it as applied.
                        await _customerService.ApplyGiftCardCouponCodeAsync(await _workContext.GetCurrentCustomerAsync(), model.GiftCardCouponCode);
                        await _customerService.UpdateCustomerAsync(await _workContext.GetCurrentCustomerAsync());

                        // Message and IsApplied are set before the model is prepared, and the same
                        // model object is the one returned.
                        shoppingCartModel.GiftCardBox.Message = await _localizationService.GetResourceAsync("ShoppingCart.GiftCardCouponCode.Applied");
                        shoppingCartModel.GiftCardBox.IsApplied = true;
                    }
                    else
                    {
                        shoppingCartModel.GiftCardBox.Message =
                            await _localizationService.GetResourceAsync("ShoppingCart.GiftCardCouponCode.WrongGiftCard");
                        shoppingCartModel.GiftCardBox.IsApplied = false;
                    }
                }
                else
                {
                    shoppingCartModel.GiftCardBox.Message =
                        await _localizationService.GetResourceAsync("ShoppingCart.GiftCardCouponCode.WrongGiftCard");
                        shoppingCartModel.GiftCardBox.IsApplied = false;
                    }
            }
            else
            {
                shoppingCartModel.GiftCardBox.Message =
                    await _localizationService.GetResourceAsync("ShoppingCart.GiftCardCouponCode.DontWorkWithAutoshipProducts");
                shoppingCartModel.GiftCardBox.IsApplied = false;
            }

            // The arguments true, false, false are the same ones used by the other actions in this
            // file, so each of them returns its box built the same way.
            await PrepareShoppingCartModelAsync(shoppingCartModel, cart, true, false, false);

            return CamelCaseJson(shoppingCartModel.GiftCardBox);
        }

        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> RemoveGiftCardCode([FromBody] GiftCardCodeModel model)
        {
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            var shoppingCartModel = new ShoppingCartModel();

            // An unknown gift card id leaves the customer unchanged and simply returns the current
            // gift card box.
            var gc = await _giftCardService.GetGiftCardByIdAsync(model.GiftCardId);
            if (gc != null)
            {
                await _customerService.RemoveGiftCardCouponCodeAsync(await _workContext.GetCurrentCustomerAsync(), gc.GiftCardCouponCode);
                await _customerService.UpdateCustomerAsync(await _workContext.GetCurrentCustomerAsync());
            }

            await PrepareShoppingCartModelAsync(shoppingCartModel, cart, true, false, false);

            return CamelCaseJson(shoppingCartModel.GiftCardBox);
        }

        [HttpGet]
        public async Task<JsonResult> GetOrderTotals(bool isEditable = true)
        {
            // Builds the totals model with null as the first argument and true as the second,
            // whatever value isEditable is given.
            return CamelCaseJson(await PrepareOrderTotalsModelAsync(null, true));
        }

        [NonAction]
        private async Task InitAsync()
        {
            // The customer and store are read once here and reused, so every reset step works on
            // the same customer instance.
            var currentCustomer = await _workContext.GetCurrentCustomerAsync();
            var currentStoreId = (await _storeContext.GetCurrentStoreAsync()).Id;

            // Addresses are reset before ResetCheckoutDataAsync, and the shipping methods below
            // are prepared against the shipping address that has just been blanked.
            await ResetShippingAddressAsync(currentCustomer);
            await ResetBillingAddressAsync(currentCustomer);
            await _customerService.ResetCheckoutDataAsync(currentCustomer, currentStoreId, false, false);

            var cart = await _shoppingCartService.GetShoppingCartAsync(currentCustomer, ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            var shippingMethodModel = await _checkoutModelFactory.PrepareShippingMethodModelAsync(cart, await _customerService.GetCustomerShippingAddressAsync(currentCustomer));

            // Runs after ResetCheckoutDataAsync with its two false flags; it writes a default only
            // when no selected shipping option is stored at that point.
            await SetDefaultShippingOptionAsync(shippingMethodModel);

            await SetDefaultCheckoutAttributesAsync(cart);

            // Runs last, so coupon codes that no longer match any discount are cleared before the
            // page first shows totals.
            await RemoveNonValidDiscountsAsync();
        }

        private async Task RemoveNonValidDiscountsAsync()
        {
            // Each applied code is looked up on its own; a code is removed only when no discount
            // at all carries it, and discount rules such as dates or limits are not checked here.
            var appliedDiscounts = await _customerService.ParseAppliedDiscountCouponCodesAsync(await _workContext.GetCurrentCustomerAsync());

            foreach (var couponCode in appliedDiscounts)
            {
                var discounts = await _discountService.GetAllDiscountsAsync(couponCode: couponCode);
                var validDiscount = discounts.FirstOrDefault();

                if (validDiscount == null)
                {
                    await _customerService.RemoveDiscountCouponCodeAsync(await _workContext.GetCurrentCustomerAsync(), couponCode);
                }
            }
        }

        private async Task ResetShippingAddressAsync(Customer customer)
        {
            // A value of 0 means no temporary shipping address has been recorded for this customer
            // yet.
            var temporaryAddressId = await _genericAttributeService.GetAttributeAsync<int>(customer, temporaryShippingAddressKey);

            // A recorded id whose address row no longer exists is treated like a missing one, so a
            // fresh blank address is created.
            if (temporaryAddressId == 0 || (await _addressService.GetAddressByIdAsync(temporaryAddressId)) == null)
            {
                // The new address is given DateTime.MinValue as its creation date, the same value
                // ResetExistingAddress writes, so every temporary address carries that date.
                var newAddress = new global::Nop.Core.Domain.Common.Address { CreatedOnUtc = DateTime.MinValue };
                await _addressService.InsertAddressAsync(newAddress);

                // The address is linked to the customer and its id saved under the temporary key,
                // so the next call reuses this row instead of inserting another.
                await _customerService.InsertCustomerAddressAsync(customer, newAddress);

                await _genericAttributeService.SaveAttributeAsync(customer, temporaryShippingAddressKey, newAddress.Id);

                customer.ShippingAddressId = newAddress.Id;
            }
            else
            {
                var existingTemporaryAddress = await _addressService.GetAddressByIdAsync(temporaryAddressId);

                // Wipes the stored temporary address in place so it keeps its id, and the
                // customer's ShippingAddressId keeps pointing at the same row.
                ResetExistingAddress(existingTemporaryAddress, resetTemporaryAddress: true);

                await _addressService.UpdateAddressAsync(existingTemporaryAddress);
                customer.ShippingAddressId = temporaryAddressId;
            }

            // Persists the changed ShippingAddressId; without this the customer would keep the
            // previous address id.
            await _customerService.UpdateCustomerAsync(customer);
        }

        private async Task ResetBillingAddressAsync(Customer customer)
        {
            // Mirrors ResetShippingAddressAsync but uses the billing key and sets
            // BillingAddressId, so the two temporary addresses are separate rows.
            var temporaryAddressId = await _genericAttributeService.GetAttributeAsync<int>(customer, temporaryBillingAddressKey);

            if (temporaryAddressId == 0 || (await _addressService.GetAddressByIdAsync(temporaryAddressId)) == null)
            {
                var newAddress = new global::Nop.Core.Domain.Common.Address { CreatedOnUtc = DateTime.MinValue };
                await _addressService.InsertAddressAsync(newAddress);

                await _customerService.InsertCustomerAddressAsync(customer, newAddress);

                await _genericAttributeService.SaveAttributeAsync(customer, temporaryBillingAddressKey, newAddress.Id);

                customer.BillingAddressId = newAddress.Id;
            }
            else
            {
                var existingTemporaryAddress = await _addressService.GetAddressByIdAsync(temporaryAddressId);

                ResetExistingAddress(existingTemporaryAddress, resetTemporaryAddress: true);

                await _addressService.UpdateAddressAsync(existingTemporaryAddress);
                customer.BillingAddressId = temporaryAddressId;
            }

            // Persists the changed BillingAddressId on the customer.
            await _customerService.UpdateCustomerAsync(customer);
        }

        /// <summary>
        /// Clears an address by reflection over all its public properties, so any property added to
        /// Address is wiped without changing this method.
        /// </summary>
        private void ResetExistingAddress(global::Nop.Core.Domain.Common.Address address, bool resetTemporaryAddress = false)
        {
            var type = address.GetType();

            foreach (var prop in type.GetProperties())
            {
                // Id and EntityCacheKey are skipped so the entity keeps its identity and stays the
                // same database row.
                if (prop.Name == "Id" || prop.Name == "EntityCacheKey")
                {
                    continue;
                }

                // Only properties of exact type DateTime take this branch; a nullable DateTime
                // falls through and is set to null. For example, CreatedOnUtc becomes
                // DateTime.MinValue when resetTemporaryAddress is true, otherwise the current UTC
                // time.
                if (prop.PropertyType == typeof(DateTime))
                {
                    if (resetTemporaryAddress)
                    {
                        prop.SetValue(address, DateTime.MinValue, null);
                    }
                    else
                    {
                        prop.SetValue(address, DateTime.UtcNow, null);
                    }
                }
                else
                {
                    // Every other property, including strings, nullable ids and custom attributes,
                    // is given null.
                    prop.SetValue(address, null, null);
                }
            }
        }

        [NonAction]
        private async Task SetDefaultCheckoutAttributesAsync(IList<ShoppingCartItem> cart)
        {
            var currentCustomerCheckoutAttributes = await _genericAttributeService.GetAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(),
                NopCustomerDefaults.CheckoutAttributes, (await _storeContext.GetCurrentStoreAsync()).Id);

            // Existing selections are kept; only a missing value, an empty string or the empty
            // "<Attributes></Attributes>" document counts as nothing chosen, and then defaults are
            // built.
            if (!string.IsNullOrEmpty(currentCustomerCheckoutAttributes) && currentCustomerCheckoutAttributes != "<Attributes></Attributes>")
            {
                return;
            }

            currentCustomerCheckoutAttributes = "";

            // When the cart does not require shipping, true is passed as the second argument, so
            // the attributes returned depend on whether anything in the cart ships.
            var checkoutAttributes = await _checkoutAttributeService.GetAllCheckoutAttributesAsync((await _storeContext.GetCurrentStoreAsync()).Id,
                !await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart));

            // The attributes are split so that those without conditions are added first and
            // conditional ones can then be checked against those defaults.
            var nonConditionalCheckoutAttributes = checkoutAttributes.Where(x => x.ConditionAttributeXml == null).ToList();
            var conditionalCheckoutAttributes = checkoutAttributes.Where(x => x.ConditionAttributeXml != null).ToList();

            foreach (var attribute in nonConditionalCheckoutAttributes)
            {
                // Only attributes that carry selectable values are given defaults; each value
                // marked IsPreSelected is added to the attribute XML.
                if (attribute.ShouldHaveValues())
                {
                    var preSelectedAttributeValues = (await _checkoutAttributeService.GetCheckoutAttributeValuesAsync(attribute.Id)).Where(x => x.IsPreSelected);

                    foreach (var preSelectedAttributeValue in preSelectedAttributeValues)
                    {
                        currentCustomerCheckoutAttributes = _checkoutAttributeParser.AddCheckoutAttribute(currentCustomerCheckoutAttributes, attribute, preSelectedAttributeValue.Id.ToString());
                    }
                }
            }

            foreach (var attribute in conditionalCheckoutAttributes)
            {
                // The condition is judged against the XML built so far, which holds the
                // unconditional defaults and any conditional ones added earlier in this loop.
                var conditionMet = await _checkoutAttributeParser.IsConditionMetAsync(attribute, currentCustomerCheckoutAttributes);
                // A null result from IsConditionMetAsync is handled like false, so the attribute
                // gets no default value.
                if (attribute.ShouldHaveValues() && conditionMet.HasValue && conditionMet.Value)
                {
                    var preSelectedAttributeValues = (await _checkoutAttributeService.GetCheckoutAttributeValuesAsync(attribute.Id)).Where(x => x.IsPreSelected);

                    foreach (var preSelectedAttributeValue in preSelectedAttributeValues)
                    {
                        currentCustomerCheckoutAttributes = _checkoutAttributeParser.AddCheckoutAttribute(currentCustomerCheckoutAttributes, attribute, preSelectedAttributeValue.Id.ToString());
                    }
                }
            }

            // The rebuilt XML is saved even if no preselected values were found, replacing the
            // empty value that led here.
            await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.CheckoutAttributes,
                    currentCustomerCheckoutAttributes, (await _storeContext.GetCurrentStoreAsync()).Id);
        }

        [NonAction]
        private async Task SetDefaultShippingOptionAsync(global::Nop.Web.Models.Checkout.CheckoutShippingMethodModel shippingMethodModel)
        {
            var selectedOption = await _genericAttributeService.GetAttributeAsync<ShippingOption>(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute,
                    (await _storeContext.GetCurrentStoreAsync()).Id);

            // A shipping option the customer already chose is never overwritten.
            if (selectedOption != null)
            {
                return;
            }

            // The first method marked Selected by the checkout model factory becomes the default;
            // if none is marked, nothing is saved and no option stays selected.
            var shippingMethod = shippingMethodModel.ShippingMethods
                .FirstOrDefault(option => option.Selected);

            if (shippingMethod != null)
            {
                await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute,
                    shippingMethod.ShippingOption,
                    (await _storeContext.GetCurrentStoreAsync()).Id);
            }
        }

        /// <summary>
        /// Copies the address field flags into the dictionary under fixed key names; Dictionary.Add
        /// throws if a key already exists, so the dictionary passed in must not already hold any of
        /// these keys.
        /// </summary>
        [NonAction]
        private void PrepareSettingsModel(AddressSettings addressSettings, Dictionary<string, bool> settingsModel)
        {
            settingsModel.Add("CompanyEnabled", addressSettings.CompanyEnabled);
            settingsModel.Add("CompanyRequired", addressSettings.CompanyRequired);
            settingsModel.Add("StreetAddressEnabled", addressSettings.StreetAddressEnabled);
            settingsModel.Add("StreetAddressRequired", addressSettings.StreetAddressRequired);
            settingsModel.Add("StreetAddress2Enabled", addressSettings.StreetAddress2Enabled);
            settingsModel.Add("StreetAddress2Required", addressSettings.StreetAddress2Required);
            settingsModel.Add("ZipPostalCodeEnabled", addressSettings.ZipPostalCodeEnabled);
            settingsModel.Add("ZipPostalCodeRequired", addressSettings.ZipPostalCodeRequired);
            settingsModel.Add("CityEnabled", addressSettings.CityEnabled);
            settingsModel.Add("CityRequired", addressSettings.CityRequired);
            settingsModel.Add("CountyEnabled", addressSettings.CountyEnabled);
            settingsModel.Add("CountyRequired", addressSettings.CountyRequired);
            settingsModel.Add("CountryEnabled", addressSettings.CountryEnabled);
            settingsModel.Add("StateProvinceEnabled", addressSettings.StateProvinceEnabled);
            settingsModel.Add("PhoneEnabled", addressSettings.PhoneEnabled);
            settingsModel.Add("PhoneRequired", addressSettings.PhoneRequired);
            settingsModel.Add("FaxEnabled", addressSettings.FaxEnabled);
            settingsModel.Add("FaxRequired", addressSettings.FaxRequired);
        }

        [NonAction]
        private async Task PreparenorveRiaModelAsync(Models.Public.AddressModelnorveRia addressModel)
        {
            // The VAT number and its status are read from the customer's generic attributes; these
            // two reads pass no store id.
            var vatNumber = await _genericAttributeService.GetAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.VatNumberAttribute);
            // The status is stored as an int; when none is stored the value read is 0, which is
            // cast to VatNumberStatus and turned into text by ToString.
            var vatNumberStatus = (VatNumberStatus)await _genericAttributeService.GetAttributeAsync<int>(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.VatNumberStatusIdAttribute);

            addressModel.Vat = new Models.Public.VatModelnorveRia
            {
                VatNumber = vatNumber,
                VatNumberStatus = vatNumberStatus.ToString()
            };

            var countryName = addressModel.CountryName ?? string.Empty;
            // A missing country id becomes "0", while a missing state or province id below becomes
            // an empty string, so the client gets a string Value in both cases.
            var countryId = addressModel.CountryId == null ? "0" : addressModel.CountryId.ToString();

            addressModel.Country = new Models.Public.CountryModelnorveRia
            {
                Text = countryName,
                Value = countryId
            };

            // A null name becomes an empty string so Text is never null.
            var stateProvinceName = addressModel.StateProvinceName ?? string.Empty;
            var stateProvinceId = addressModel.StateProvinceId == null ? string.Empty : addressModel.StateProvinceId.ToString();

            addressModel.StateProvince = new Models.Public.StateProvinceModelnorveRia
            {
                Text = stateProvinceName,
                Value = stateProvinceId
            };
        }
    }
}
