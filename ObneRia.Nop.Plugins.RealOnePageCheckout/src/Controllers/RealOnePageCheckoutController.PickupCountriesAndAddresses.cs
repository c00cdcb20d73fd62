/*
 * Handles parts of the one-page checkout that the browser calls after the page loads, plus helpers
 * that fill the page model. A customer returning from a redirect-type payment is checked against
 * the order and, if every check passes, sent on to the payment plugin and then to the completed
 * page. The pick-up model loads pick-up points from the active providers, and when the caller
 * found no shipping methods it may preselect the first point as the shipping choice. The JSON
 * endpoints save the VAT number, country, single address fields or pick-up choice on the current
 * customer and mostly return empty camel-cased JSON. UpdateCountry and UpdateAddress each hold a
 * static lock shared by all requests and block on async calls inside it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Factories;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.Common;
using System.Collections.Generic;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Media;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Services;
using System.Text;
using Nop.Core.Domain.Media;
using System.Reflection;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Payment methods

        /// <summary>
        /// Completes a redirect-type payment for an order the current customer placed. Every failed
        /// check sends the visitor to the home page rather than showing an error.
        /// </summary>
        public async Task<ActionResult> PostProcessPaymentAfterRedirect(int orderId = 0)
        {
            // An orderId of 0, which is also the default when the query leaves it out, means no
            // order was named.
            if (orderId == 0)
            {
                return RedirectToRoute("HomePage");
            }

            var order = await this._orderService.GetOrderByIdAsync(orderId);
            // An order belonging to another customer is treated the same as a missing one, so
            // nobody can run payment processing on someone else's order.
            if (order == null || order.CustomerId != (await this._workContext.GetCurrentCustomerAsync()).Id)
            {
                return RedirectToRoute("HomePage");
            }

            // The plugin is found by the system name stored on the order when it was placed.
            var paymentMethod = await this._paymentPluginManager.LoadPluginBySystemNameAsync(order.PaymentMethodSystemName);
            if (paymentMethod == null)
            {
                return RedirectToRoute("HomePage");
            }

            // Only redirection methods need this step; any other payment type goes home.
            if (paymentMethod.PaymentMethodType != PaymentMethodType.Redirection)
            {
                return RedirectToRoute("HomePage");
            }

            // Orders older than three minutes are refused: one created 3.5 minutes ago gives
            // TotalMinutes 3.5 and goes home, while one created 2 minutes ago proceeds. Exactly 3
            // still passes, since the test is strictly greater.
            if ((DateTime.UtcNow - order.CreatedOnUtc).TotalMinutes > 3)
            {
                return RedirectToRoute("HomePage");
            }

            var postProcessPaymentRequest = new PostProcessPaymentRequest
            {
                Order = order,
            };

            // The payment plugin may write its own redirect or form post to the response; the web
            // helper flags below show whether it did.
            await this._paymentService.PostProcessPaymentAsync(postProcessPaymentRequest);
            // When the response was already taken over, plain text is returned instead of a second
            // redirect that would clash with the one already written.
            if (this._webHelper.IsRequestBeingRedirected || this._webHelper.IsPostBeingDone)
            {
                return Content("Redirected");
            }

            // Otherwise the customer lands on the completed page for this order.
            return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
        }

        #endregion

        #region PickUpInStore

        /// <summary>
        /// Builds the pick-up-in-store data for the page. shippingMethodsCount comes from the
        /// caller and decides whether pick-up may be preselected as the shipping choice.
        /// </summary>
        private async Task<PickUpInStoreModelnorveRia> PreparePickUpInStoreModelAsync(int shippingMethodsCount)
        {
            var model = new PickUpInStoreModelnorveRia
            {
                AllowPickUpInStore = this._shippingSettings.AllowPickupInStore
            };

            // When pick-up is not allowed, only AllowPickUpInStore is set and the rest of the
            // model keeps its defaults.
            if (model.AllowPickUpInStore)
            {
                model.DisplayPickupPointsOnMap = this._shippingSettings.DisplayPickupPointsOnMap;
                model.GoogleMapsApiKey = this._shippingSettings.GoogleMapsApiKey;

                // Map display needs an API key. With the map on and no key, one warning is added
                // and the method returns at once, skipping both pick-up points and preselection.
                if (model.DisplayPickupPointsOnMap && string.IsNullOrEmpty(model.GoogleMapsApiKey))
                {
                    model.Warnings.Add(await _localizationService.GetResourceAsync("ObneRia.RealOnePageCheckout.Public.GoogleMaps.MissingApiKey"));
                    return model;
                }

                var pickupPointProviders = await this._pickupPluginManager.LoadActivePluginsAsync(await this._workContext.GetCurrentCustomerAsync(), (await this._storeContext.GetCurrentStoreAsync()).Id);
                if (pickupPointProviders.Any())
                {
                    // Pick-up points are requested for the customer's billing address id, or 0
                    // when none is set.
                    var getPickupPointsResponse = await this._shippingService.GetPickupPointsAsync((await this._workContext.GetCurrentCustomerAsync()).BillingAddressId.GetValueOrDefault(), await this._workContext.GetCurrentCustomerAsync(), storeId: (await this._storeContext.GetCurrentStoreAsync()).Id);
                    if (getPickupPointsResponse.Success)
                    {
                        model.PickupPoints = await getPickupPointsResponse.PickupPoints.SelectAwait(async x =>
                        {
                            // The country name comes from the point's two-letter code; an unknown
                            // code leaves CountryName empty.
                            var country = await _countryService.GetCountryByTwoLetterIsoCodeAsync(x.CountryCode);

                            var pickupPointModel = new CheckoutPickupPointModel
                            {
                                Id = x.Id,
                                Name = x.Name,
                                Description = x.Description,
                                ProviderSystemName = x.ProviderSystemName,
                                Address = x.Address,
                                City = x.City,
                                CountryName = country != null ? country.Name : string.Empty,
                                County = x.County,
                                ZipPostalCode = x.ZipPostalCode,
                                Latitude = x.Latitude,
                                Longitude = x.Longitude,
                                OpeningHours = x.OpeningHours
                            };

                            // A positive fee is taxed as a shipping price, converted from the
                            // primary store currency into the working currency and then formatted.
                            // A zero or negative fee gives an empty string, so
                            // BuildPointAddressLine leaves it out.
                            if (x.PickupFee > decimal.Zero)
                            {
                                var (pickupFeeWithTax, _) = await _taxService.GetShippingPriceAsync(x.PickupFee, await _workContext.GetCurrentCustomerAsync());
                                var pickupFeeInCustomerCurrency = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(pickupFeeWithTax, await _workContext.GetWorkingCurrencyAsync());
                                pickupPointModel.PickupFee = await _priceFormatter.FormatShippingPriceAsync(pickupFeeInCustomerCurrency, true);
                            }
                            else
                            {
                                pickupPointModel.PickupFee = string.Empty;
                            }

                            BuildPointAddressLine(pickupPointModel);

                            return pickupPointModel;
                        }).ToListAsync();
                    }
                    else
                    {
                        // Provider errors become warnings, and PickupPoints keeps whatever it
                        // already held.
                        foreach (var error in getPickupPointsResponse.Errors)
                        {
                            model.Warnings.Add(error);
                        }
                    }
                }

                // Runs only when the caller found no shipping methods and the setting does not
                // forbid preselecting pick-up.
                if (shippingMethodsCount == 0 && !_realOnePageCheckoutSettings.DoNotPreselectPickupInStore)
                {
                    if (!pickupPointProviders.Any())
                    {
                        model.Warnings.Add(await _localizationService.GetResourceAsync("Checkout.ShippingIsNotAllowed"));
                        model.Warnings.Add(await _localizationService.GetResourceAsync("Checkout.PickupPoints.NotAvailable"));
                    }

                    // With no points loaded, FirstOrDefault gives null and nothing is preselected.
                    var pickupPoint = model.PickupPoints.FirstOrDefault();
                    if (pickupPoint != null)
                    {
                        await SetPickupInStoreAsShippingMethodInternalAsync(true, pickupPoint.Id, pickupPoint.ProviderSystemName);
                    }

                    // PickUpInStoreOnly is true when no shipping plugin is active for this
                    // customer and store. PrepareConfigurationAsync uses it to turn off
                    // ship-to-same-address.
                    model.PickUpInStore = pickupPointProviders.Any();
                    model.PickUpInStoreOnly = !((await this._shippingPluginManager.LoadActivePluginsAsync(await this._workContext.GetCurrentCustomerAsync(), (await this._storeContext.GetCurrentStoreAsync()).Id)).Any());
                }
            }

            return model;
        }

        /// <summary>
        /// Joins the name with each non-empty part in this order: address, city, country, county,
        /// fee, each preceded by ", ". The result is stored under the "addressLine" custom
        /// property; a name "Depot" with city "Town" and fee "2.00" and nothing else gives "Depot,
        /// Town, 2.00".
        /// </summary>
        private void BuildPointAddressLine(CheckoutPickupPointModel pickupPointModel)
        {
            var addressLine = new StringBuilder();

            addressLine.Append(pickupPointModel.Name);
            if(!string.IsNullOrEmpty(pickupPointModel.Address))
            {
                addressLine.AppendFormat(", {0}", pickupPointModel.Address);
            };

            if (!string.IsNullOrEmpty(pickupPointModel.City))
            {
                addressLine.AppendFormat(", {0}", pickupPointModel.City);
            };

            if (!string.IsNullOrEmpty(pickupPointModel.CountryName))
            {
                addressLine.AppendFormat(", {0}", pickupPointModel.CountryName);
            };

            if (!string.IsNullOrEmpty(pickupPointModel.County))
            {
                addressLine.AppendFormat(", {0}", pickupPointModel.County);
            };

            if (!string.IsNullOrEmpty(pickupPointModel.PickupFee))
            {
                addressLine.AppendFormat(", {0}", pickupPointModel.PickupFee);
            };

            pickupPointModel.CustomProperties.Add("addressLine", addressLine.ToString());
        }

        #endregion

        #region Vat number

        /// <summary>
        /// Checks a VAT number with the tax service and stores both the number and its status on
        /// the current customer, even when the number is empty or not valid.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> CheckVatNumber([FromBody] VatNumberModel model)
        {
            // The status is saved as its integer value but returned to the browser as its enum
            // name.
            var (vatNumberStatus, _, vatAddress) = await _taxService.GetVatNumberStatusAsync(model.VatNumber);

            await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.VatNumberAttribute, model.VatNumber);
            await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.VatNumberStatusIdAttribute, (int)vatNumberStatus);

            //send VAT number admin notification
            if (!string.IsNullOrEmpty(model.VatNumber) && _taxSettings.EuVatEmailAdminWhenNewVatSubmitted)
                await _workflowMessageService.SendNewVatSubmittedStoreOwnerNotificationAsync(await _workContext.GetCurrentCustomerAsync(), model.VatNumber, vatAddress, _localizationSettings.DefaultAdminLanguageId);

            return CamelCaseJson(new Dictionary<String, object>
            {
                { "VatNumberStatus", vatNumberStatus.ToString() }
            });
        }

        #endregion

        #region Country

        /// <summary>
        /// Fills the country drop-down under the key "AvailableCountries". The key is added even
        /// when countries are disabled or the list is null, and then holds an empty list.
        /// </summary>
        private async Task PrepareAvailableCountriesAsync(IList<Country> availableCountries, IDictionary<string, object> model)
        {
            var availableCountryModels = new List<SelectListItem>();
            if (_addressSettings.CountryEnabled && availableCountries != null)
            {
                // The placeholder item has value "0", which matches UpdateCountry treating 0 or
                // less as no country.
                availableCountryModels.Add(new SelectListItem
                {
                    Text = await _localizationService.GetResourceAsync("Address.SelectCountry"),
                    Value = "0"
                });

                foreach (var c in availableCountries)
                {
                    availableCountryModels.Add(new SelectListItem
                    {
                        Text = await _localizationService.GetLocalizedAsync(c, x => x.Name),
                        Value = c.Id.ToString()
                    });
                }
            }

            model.Add("AvailableCountries", availableCountryModels);
        }

        /// <summary>
        /// Stores the country chosen for the given address type. The static lock lets only one such
        /// update run at a time, across all customers.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public JsonResult UpdateCountry([FromBody] UpdateCountryModel model)
        {
            lock (UpdateCountryLocker)
            {
                int? countryId = null;
                // Zero or negative ids become null, so "no country" is passed on rather than an id
                // of 0.
                if (model.CountryId > 0)
                {
                    countryId = model.CountryId;
                }

                // Wait blocks on the async call because a lock body cannot await.
                this.ChangeCountryIdAsync(countryId, model.AddressType).Wait();

                return CamelCaseJson(null);
            }
        }

        /// <summary>
        /// The region list is built only when country and region fields are both enabled and a
        /// country list was given; otherwise "AvailableStates" holds an empty list. The built list
        /// starts with the "select state" placeholder and comes from the cache in
        /// GetStatesByCountryIdInternalAsync.
        /// </summary>
        private async Task PrepareAvailableStatesAsync(IList<Country> availableCountries, int countryId, IDictionary<string, object> model)
        {
            var availableStateProvinceModels = new List<SelectListItem>();
            if (_addressSettings.CountryEnabled && availableCountries != null && _addressSettings.StateProvinceEnabled)
            {
                availableStateProvinceModels = await GetStatesByCountryIdInternalAsync(countryId, addSelectStateItem: true);
            }

            model.Add("AvailableStates", availableStateProvinceModels);
        }

        #endregion

        #region Address

        /// <summary>
        /// Picks an address to preselect. When the latest order has an address id, taken through
        /// getOrderAddress (for example its billing or shipping id), the result is the customer's
        /// saved address whose fields match that one. Otherwise it is the last saved address that
        /// is neither temporary address.
        /// </summary>
        private async Task<Address> GetAddressToPreselectAsync(Func<Order, int> getOrderAddress)
        {
            var order = await this._orderServicenorveRia.GetMostRecentOrderForCustomerAsync((await this._workContext.GetCurrentCustomerAsync()).Id);
            Address addressToPreselect;
            if (order != null && getOrderAddress(order) > 0)
            {
                // The order's address is loaded only for its field values; the address returned is
                // searched for among the customer's own addresses.
                addressToPreselect = await _addressService.GetAddressByIdAsync(getOrderAddress(order));
                addressToPreselect = this._addressService.FindAddress(
                    (await _customerService.GetAddressesByCustomerIdAsync((await _workContext.GetCurrentCustomerAsync()).Id)).ToList(),
                    addressToPreselect.FirstName,
                    addressToPreselect.LastName,
                    addressToPreselect.PhoneNumber,
                    addressToPreselect.Email,
                    addressToPreselect.FaxNumber,
                    addressToPreselect.Company,
                    addressToPreselect.Address1,
                    addressToPreselect.Address2,
                    addressToPreselect.City,
                    addressToPreselect.County,
                    addressToPreselect.StateProvinceId,
                    addressToPreselect.ZipPostalCode,
                    addressToPreselect.CountryId,
                    addressToPreselect.CustomAttributes);
            }
            else
            {
                // Both temporary ids read as 0 when the attribute is not set.
                var temporaryBillingAddressId = await this._genericAttributeService.GetAttributeAsync<int>(await this._workContext.GetCurrentCustomerAsync(), temporaryBillingAddressKey, defaultValue: 0);
                var temporaryShippingAddressId = await this._genericAttributeService.GetAttributeAsync<int>(await this._workContext.GetCurrentCustomerAsync(), temporaryShippingAddressKey, defaultValue: 0);
                // LastOrDefault gives null when the customer has no address besides the temporary
                // ones.
                addressToPreselect = (await _customerService.GetAddressesByCustomerIdAsync((await _workContext.GetCurrentCustomerAsync()).Id)).LastOrDefault(x => x.Id != temporaryBillingAddressId && x.Id != temporaryShippingAddressId);
            }

            return addressToPreselect;
        }

        /// <summary>
        /// Writes one field of the customer's shipping or billing address. The field is chosen by
        /// matching model.Field against Address property names through reflection.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public JsonResult UpdateAddress([FromBody] UpdateAddressModel model)
        {
            lock (UpdateAddressLocker)
            {
                // Any AddressType other than "shipping" selects the billing address.
                var address = model.AddressType == "shipping" ? this._customerService.GetCustomerShippingAddressAsync(this._workContext.GetCurrentCustomerAsync().Result).Result : this._customerService.GetCustomerBillingAddressAsync(this._workContext.GetCurrentCustomerAsync().Result).Result;

                PropertyInfo prop = typeof(Address).GetProperty(model.Field);

                // A field name that matches no property changes nothing, but the address and the
                // customer are still saved below.
                if (prop != null)
                {
                    // Nullable int properties take null for an empty value or "0"; any other text
                    // is parsed with int.Parse, which throws on non-numeric input. Every other
                    // property is given the raw string.
                    if (prop.PropertyType == typeof(Nullable<int>))
                    {
                        if (string.IsNullOrEmpty(model.Value) || model.Value == "0")
                            prop.SetValue(address, null);
                        else
                            prop.SetValue(address, int.Parse(model.Value));
                    }
                    else
                        prop.SetValue(address, model.Value);
                }

                // The address is saved first, then the customer, both by blocking on the async
                // calls inside the lock.
                this._addressService.UpdateAddressAsync(address).Wait();
                this._customerService.UpdateCustomerAsync(this._workContext.GetCurrentCustomerAsync().Result).Wait();
                return CamelCaseJson(null);
            }
        }

        #endregion

        #region Pickup in store

        /// <summary>
        /// Sets or clears pick-up in store for the point sent by the browser. When pick-up is not
        /// allowed the request changes nothing but still returns empty JSON.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> SetPickupInStoreAsShippingMethod([FromBody] SetPickupInStoreModel model)
        {
            if (this._shippingSettings.AllowPickupInStore)
            {
                // PickUpPoint holds the point id and the provider system name joined by "___";
                // "12___Pickup.Provider" splits into "12" and "Pickup.Provider".
                var pickUpPointInformation = model.PickUpPoint.Split(new[] { "___" }, StringSplitOptions.None);
                var pickUpPointId = pickUpPointInformation[0];
                var pickUpPointProviderName = pickUpPointInformation[1];

                await SetPickupInStoreAsShippingMethodInternalAsync(model.PickUpInStore, pickUpPointId, pickUpPointProviderName);
            }

            return CamelCaseJson(null);
        }

        #endregion
    }
}
