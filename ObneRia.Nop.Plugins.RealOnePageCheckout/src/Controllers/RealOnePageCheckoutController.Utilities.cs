/*
 * Helpers for the one-page checkout controller. They build state/province dropdown items, cached
 * per country, placeholder choice and working language. They rebuild the shipping and payment
 * method models for a country and store or clear the customer's selected option to match. They
 * assemble the dictionary of flags that drives the checkout page, and fill a default address model
 * from a supplied country list. The shipping and payment helpers run inside locks on
 * ShippingMethodsLocker and PaymentMethodsLocker; because C# forbids await inside a lock, they
 * block on async calls with Result and Wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Primitives;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.ShoppingCart;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using Nop.Web.Controllers;
using Nop.Web.Models.Common;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public;
using ObneRia.Nop.Framework.Controllers;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Nop.Web.Models.Checkout;

using Newtonsoft.Json;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Utilities

        private async Task<List<SelectListItem>> GetStatesByCountryIdInternalAsync(int countryId, bool addSelectStateItem = false)
        {
            // The key includes countryId, addSelectStateItem and the working language id, so each
            // combination is cached separately and one language's localized names are never served
            // for another.
            var cacheKey = _staticCacheManager
                .PrepareKeyForDefaultCache(CHECKOUT_STATEPROVINCES_BY_COUNTRY_MODEL_CACHE_KEY, countryId, addSelectStateItem,
                    (await _workContext.GetWorkingLanguageAsync()).Id);
            
            return await _staticCacheManager.GetAsync(cacheKey, 
                async () =>
                {
                    var country = await _countryService.GetCountryByIdAsync(countryId);
                    // An unknown countryId gives a null country, and the query then uses 0 as the
                    // country id.
                    var states = (await _stateProvinceService.GetStateProvincesByCountryIdAsync((country != null) ? country.Id : 0, (await _workContext.GetWorkingLanguageAsync()).Id))
                    .ToList();
                    // Each item's value is the state id as a string and its text is the name
                    // localized for the current language.
                    var result = await states.SelectAwait(async s => new SelectListItem
                    {
                        Value = s.Id.ToString(),
                        Text = await _localizationService.GetLocalizedAsync(s, x => x.Name)
                    }).ToListAsync();
                    // A placeholder with value "0" may go at index 0. Unknown country:
                    // "Address.SelectState" when addSelectStateItem is true, otherwise
                    // "Address.Other". Known country with no states: the list holds only
                    // "Address.Other". Known country with states: "Address.SelectState" only when
                    // the flag is true; otherwise the states alone are returned.
                    if (country == null)
                    {
                        //country is not selected ("choose country" item)
                        if (addSelectStateItem)
                        {
                            result.Insert(0, new SelectListItem { Value = "0", Text = await _localizationService.GetResourceAsync("Address.SelectState") });
                        }
                        else
                        {
                            result.Insert(0, new SelectListItem { Value = "0", Text = await _localizationService.GetResourceAsync("Address.Other") });
                        }
                    }
                    else
                    {
                        //some country is selected
                        if (!result.Any())
                        {
                            //country does not have states
                            result.Insert(0, new SelectListItem { Value = "0", Text = await _localizationService.GetResourceAsync("Address.Other") });
                        }
                        else
                        {
                            //country has some states
                            if (addSelectStateItem)
                            {
                                result.Insert(0, new SelectListItem { Value = "0", Text = await _localizationService.GetResourceAsync("Address.SelectState") });
                            }
                        }
                    }
                    return result;
                });
        }

        /// <summary>
        /// Builds the shipping method model for the current cart, using the customer's shipping
        /// address with its country replaced. It then saves the option marked selected, or null
        /// when none is, so the stored choice always follows the returned model.
        /// </summary>
        [NonAction]
        private CheckoutShippingMethodModel PrepareShippingMethods(int countryId = 0)
        {
            lock (ShippingMethodsLocker)
            {
                var customer = _workContext.GetCurrentCustomerAsync().Result;
                var store = _storeContext.GetCurrentStoreAsync().Result;

                // A customer without a shipping address gets a blank Address, so the country can
                // still be set below.
                var address = _customerService.GetCustomerShippingAddressAsync(customer).Result ?? new Address();

                // A countryId of 0 means no country, so CountryId is set to null rather than 0.
                if (countryId != 0)
                {
                    address.CountryId = countryId;
                }
                else
                {
                    address.CountryId = null;
                }

                var result = _checkoutModelFactory.PrepareShippingMethodModelAsync(_shoppingCartService.GetShoppingCartAsync(customer, ShoppingCartType.ShoppingCart, store.Id).Result, address).Result;
                // Only the first option flagged Selected counts; when none is flagged, the saved
                // shipping option is cleared below.
                var selectedShippingMethod = result.ShippingMethods.FirstOrDefault(option => option.Selected);

                if (selectedShippingMethod != null)
                    _genericAttributeService.SaveAttributeAsync(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, selectedShippingMethod.ShippingOption, store.Id).Wait();
                else
                    _genericAttributeService.SaveAttributeAsync<ShippingOption>(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, null, store.Id).Wait();

                return result;
            }
        }

        /// <summary>
        /// Builds the payment method model for countryId under PaymentMethodsLocker. If no methods
        /// are available, the customer's stored payment method is set to null for the current
        /// store.
        /// </summary>
        [NonAction]
        private CheckoutPaymentMethodModel PreparePaymentMethods(int countryId = 0)
        {
            CheckoutPaymentMethodModel result;
            lock (PaymentMethodsLocker)
            {
                // Runs to completion before the model is built, so the two steps happen in this
                // order.
                ClearCustomerGenericAttributesCacheAsync().Wait();

                result = PreparePaymentMethodsModelAsync(countryId).Result;

                if (result.PaymentMethods.Count == 0)
                    _genericAttributeService.SaveAttributeAsync<string>(_workContext.GetCurrentCustomerAsync().Result, NopCustomerDefaults.SelectedPaymentMethodAttribute, null, _storeContext.GetCurrentStoreAsync().Result.Id).Wait();
            }

            return result;
        }

        [NonAction]
        private async Task<Dictionary<string, dynamic>> PrepareConfigurationAsync(IList<ShoppingCartItem> cart, int shippingMethodsCount)
        {
            // Dictionary.Add throws on a duplicate key, so each key below must be added only once.
            Dictionary<string, dynamic> configuration = new Dictionary<string, dynamic>();

            // Example: with the setting on, anonymous checkout allowed and a guest customer, the
            // value is false. The billing step is then kept for guests and skipped only for
            // registered customers or when anonymous checkout is off.
            configuration.Add("DisableBillingAddressCheckoutStep", _orderSettings.DisableBillingAddressCheckoutStep &&
                (!_orderSettings.AnonymousCheckoutAllowed || !await _customerService.IsGuestAsync(await _workContext.GetCurrentCustomerAsync())));
            // Stored as 1 or 0, not bool. 1 if terms are shown on the confirm page. If they are
            // shown only on the cart page, 1 only when the shopping cart is disabled, since the
            // cart page is then skipped. Otherwise 0.
            configuration.Add("TermsOfServiceOnOrderConfirmPage", _orderSettings.TermsOfServiceOnOrderConfirmPage ? 1 : _orderSettings.TermsOfServiceOnShoppingCartPage ? (_realOnePageCheckoutSettings.DisableShoppingCart ? 1 : 0) : 0);

            PickUpInStoreModelnorveRia pickUpInStoreModelData = await PreparePickUpInStoreModelAsync(shippingMethodsCount);

            // The pick-up model goes to the page as a JSON string, and its PickUpInStoreOnly flag
            // is also exposed as its own key.
            configuration.Add("PickUpInStoreModel", JsonConvert.SerializeObject(pickUpInStoreModelData));
            configuration.Add("PickUpInStoreOnly", pickUpInStoreModelData.PickUpInStoreOnly);
            // Example: EnableShipToSameAddress on and PickUpInStoreOnly false gives 1.
            // Pick-up-only gives 0, since no shipping address is needed. Setting off gives 0.
            configuration.Add("ShipToSameAddress", _realOnePageCheckoutSettings.EnableShipToSameAddress ? (pickUpInStoreModelData.PickUpInStoreOnly ? 0 : 1) : 0);

            // The default country keys are added only for ids above 0, so consumers must handle
            // their absence instead of expecting a 0.
            if (_realOnePageCheckoutSettings.DefaultBillingCountryId > 0)
            {
                configuration.Add("DefaultBillingCountryId", _realOnePageCheckoutSettings.DefaultBillingCountryId);
            }

            if (_realOnePageCheckoutSettings.DefaultShippingCountryId > 0)
            {
                configuration.Add("DefaultShippingCountryId", _realOnePageCheckoutSettings.DefaultShippingCountryId);
            }

            // True when any cart item needs shipping. The flags that follow are copied unchanged
            // from the plugin settings.
            configuration.Add("HasProductsRequiringShipping", await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart));
            configuration.Add("AjaxUpdatePaymentMethodsOnAddressFieldsUpdate", _realOnePageCheckoutSettings.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate);
            configuration.Add("AjaxUpdateShippingMethodsOnAddressFieldsUpdate", _realOnePageCheckoutSettings.AjaxUpdateShippingMethodsOnAddressFieldsUpdate);
            configuration.Add("AjaxUpdateShippingMethodsOnCartUpdate", _realOnePageCheckoutSettings.AjaxUpdateShippingMethodsOnCartUpdate);
            configuration.Add("AjaxUpdateOrderTotalOnPaymentMethodsUpdate", _realOnePageCheckoutSettings.AjaxUpdateOrderTotalOnPaymentMethodsUpdate);
            configuration.Add("AjaxUpdateOrderTotalOnShippingMethodsUpdate", _realOnePageCheckoutSettings.AjaxUpdateOrderTotalOnShippingMethodsUpdate);
            configuration.Add("AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange", _realOnePageCheckoutSettings.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange);
            configuration.Add("UpdateOrderSummaryOnOrderTotalUpdate", _realOnePageCheckoutSettings.UpdateOrderSummaryOnOrderTotalUpdate);
            // The enum name is passed as text, such as the member name of TaxBasedOn, not its
            // numeric value.
            configuration.Add("AddressTypeOnWhichTheTaxIsBasedOn", _taxSettings.TaxBasedOn.ToString());
            configuration.Add("ShowEstimateShipping", _realOnePageCheckoutSettings.ShowEstimateShipping);
            configuration.Add("ShowDiscountBox", _realOnePageCheckoutSettings.ShowDiscountBox);
            configuration.Add("ShowGiftCardBox", _realOnePageCheckoutSettings.ShowGiftCardBox);

            return configuration;
        }

        /// <summary>
        /// Creates an empty AddressModelnorveRia, fills it from address, and then applies
        /// PreparenorveRiaModelAsync to the same instance.
        /// </summary>
        [NonAction]
        private async Task<AddressModelnorveRia> GetDefaultAddressModelAsync(Address address, IList<Country> availableCountries)
        {
            AddressModelnorveRia defaultAddressModel = new AddressModelnorveRia();

            // Task.FromResult passes availableCountries to the factory as its country source, so
            // only those countries are offered.
            await _addressModelFactory.PrepareAddressModelAsync(defaultAddressModel, address, false, _addressSettings, loadCountries: () => Task.FromResult(availableCountries));

            await PreparenorveRiaModelAsync(defaultAddressModel);

            return defaultAddressModel;
        }

        #endregion
    }
}
