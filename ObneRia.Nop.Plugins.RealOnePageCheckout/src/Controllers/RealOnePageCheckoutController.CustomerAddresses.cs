/*
 * Builds the dictionaries that the one-page checkout view uses to render the billing and shipping
 * address pickers. Each method loads the countries usable for its side that are authorized for the
 * current store, then builds a list that starts with a blank "new address" entry, followed by the
 * customer's saved addresses. The customer's two temporary addresses, whose ids are kept as
 * generic attributes, are left out of that list. Depending on plugin settings, an address can be
 * preselected from profile fields or from an earlier order, and it is copied into the matching
 * temporary address record and saved. When nothing is preselected, the configured default country
 * is written to the customer's billing or shipping address instead. The country list, settings
 * flags, the address list and a side marker are added last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Common;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers;

public partial class RealOnePageCheckoutController : ShoppingCartController
{
    /// <summary>
    /// Returns a dictionary with "Addresses", "AddressFor" set to "Billing", "Settings",
    /// "CountriesSubjectToVat", "PersistedBillingAddressFields" and an optional "BillingAddress",
    /// plus whatever the country and state helpers add. It also writes to the database: it updates
    /// the temporary billing address when an address is preselected, or the customer's billing
    /// address when only a default country applies.
    /// </summary>
    [NonAction]
    private async Task<Dictionary<string, object>> PrepareBillingCustomerAddressesAsync()
    {
        var models = new List<AddressModelnorveRia>();

        //Prepare all available countries without filtering by the country.
        IList<Country> availableCountries = await (await _countryService.GetAllCountriesForBillingAsync()).WhereAwait(async country => await _storeMappingService.AuthorizeAsync(country)).ToListAsync();

        // This is a deferred LINQ query stored as-is in the model, so it is enumerated only when
        // the view reads it. When EuVatEnabled is off, it yields nothing whatever the countries'
        // SubjectToVat flags are.
        var countriesSubjectToVat = availableCountries.Where(x => x.SubjectToVat && _taxSettings.EuVatEnabled).Select(x => x.Id);

        //Prepare the default/common model.
        var defaultModel = new AddressModelnorveRia();

        // With no address, excludeProperties set and no prefill from customer fields, this gives
        // an empty form entry. Its country list is loaded for the working language.
        await _addressModelFactory.PrepareAddressModelAsync(defaultModel, address: null, excludeProperties: true,
            addressSettings: _addressSettings, loadCountries: async () => await _countryService.GetAllCountriesAsync((await _workContext.GetWorkingLanguageAsync()).Id),
            prePopulateNewAddressWithCustomerFields: false);

        //We take the customer's new address name from the locale resource.
        await PreparenorveRiaModelAsync(defaultModel);
        // The blank entry's label is the localized "new address" text rather than an address built
        // from fields, so the picker shows it as the option for entering a new address.
        defaultModel.CustomProperties.Add("FullAddress", await _localizationService.GetResourceAsync("Checkout.NewAddress"));

        // The blank entry goes in first, so the list has one element even when the customer has no
        // saved addresses.
        models.Add(defaultModel);

        // The temporary shipping id is read here too, because both temporary records must be
        // hidden from the billing list.
        var temporaryShippingAddressId = await _genericAttributeService.GetAttributeAsync<int>(await _workContext.GetCurrentCustomerAsync(), temporaryShippingAddressKey);
        var temporaryBillingAddressId = await _genericAttributeService.GetAttributeAsync<int>(await _workContext.GetCurrentCustomerAsync(), temporaryBillingAddressKey);


        // An address is kept when it is neither temporary address and either has no country or has
        // one that is published, allows billing and is authorized for this store. For example, a
        // saved address in an unpublished country is dropped, while one with CountryId null is
        // kept.
        var addresses = await (await _customerService.GetAddressesByCustomerIdAsync((await _workContext.GetCurrentCustomerAsync()).Id))
            .WhereAwait(async a =>
                a.Id != temporaryBillingAddressId &&
                a.Id != temporaryShippingAddressId &&
                (!a.CountryId.HasValue || (await _countryService.GetCountryByAddressAsync(a) is Country country && country.Published && country.AllowsBilling && await _storeMappingService.AuthorizeAsync(country)))
            ).ToListAsync();

        foreach (var address in addresses)
        {
            var addressModel = new AddressModelnorveRia();
            // Unlike the blank entry, excludeProperties is false here, so the model is filled from
            // the stored address.
            await _addressModelFactory.PrepareAddressModelAsync(addressModel, address, false, _addressSettings);

            await PreparenorveRiaModelAsync(addressModel);

            // Saved entries get a label built from the prepared model's fields, whereas the blank
            // entry uses the localized text.
            addressModel.CustomProperties.Add("FullAddress", BuildFullAddress(addressModel));
            models.Add(addressModel);
        }

        var model = new Dictionary<string, object>();

        Address defaultAddress;
        // Builds an unsaved Address from the customer's profile attributes. A country or state
        // attribute that is 0 becomes null, so for example a CountryIdAttribute of 0 leaves
        // CountryId unset rather than pointing at id 0.
        if (_realOnePageCheckoutSettings.PreselectDefaultAddress)
        {
            var customer = await _workContext.GetCurrentCustomerAsync();

            defaultAddress = new Address()
            {
                FirstName = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.FirstNameAttribute),
                LastName = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.LastNameAttribute),
                Email = customer.Email,
                Company = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CompanyAttribute),
                CountryId = await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.CountryIdAttribute) > 0 ? await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.CountryIdAttribute) : null,
                StateProvinceId = await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.StateProvinceIdAttribute) > 0 ? await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.StateProvinceIdAttribute) : null,
                County = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CountyAttribute),
                City = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CityAttribute),
                Address1 = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.StreetAddressAttribute),
                Address2 = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.StreetAddress2Attribute),
                ZipPostalCode = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.ZipPostalCodeAttribute),
                PhoneNumber = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.PhoneAttribute),
                FaxNumber = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.FaxAttribute),
                CreatedOnUtc = customer.CreatedOnUtc
            };

            // AvailableCountries is then emptied because the full country list is added to the
            // dictionary once, separately.
            var addressModel = await GetDefaultAddressModelAsync(defaultAddress, availableCountries);

            //The available countries add unnecessary data to the HTML.
            addressModel.AvailableCountries = new List<SelectListItem>();

            // Copying the profile values into the temporary billing record and saving it keeps the
            // stored address in step with what the form shows.
            var temporaryAddress = await _addressService.GetAddressByIdAsync(temporaryBillingAddressId);
            defaultAddress.CopyTo(temporaryAddress);
            await _addressService.UpdateAddressAsync(temporaryAddress);

            model.Add("BillingAddress", addressModel);
        }

        // This runs after the profile preselection. When an earlier order's billing address is
        // found, it overwrites both the temporary record and the "BillingAddress" entry, so the
        // last order wins when both settings are on.
        if (_realOnePageCheckoutSettings.PreselectLastBillingAddress)
        {
            // This can return null. In that case the model built on the next line is discarded and
            // any profile-based entry stays.
            defaultAddress = await GetAddressToPreselectAsync(order => order.BillingAddressId);
            var addressModel = await GetDefaultAddressModelAsync(defaultAddress, availableCountries);

            //The available countries add unnecessary data to the HTML.
            addressModel.AvailableCountries = new List<SelectListItem>();

            if (defaultAddress is not null)
            {
                var temporaryAddress = await _addressService.GetAddressByIdAsync(temporaryBillingAddressId);
                defaultAddress.CopyTo(temporaryAddress);
                await _addressService.UpdateAddressAsync(temporaryAddress);

                // The old entry is removed first because Dictionary.Add throws on a duplicate key.
                if (model.ContainsKey("BillingAddress"))
                {
                    model.Remove("BillingAddress");
                }

                model.Add("BillingAddress", addressModel);
            }
        }

        // This is reached only when neither preselection produced an address.
        if (!model.ContainsKey("BillingAddress"))
        {
            int defaultCountryId = _realOnePageCheckoutSettings.DefaultBillingCountryId;

            // A positive default country is written to the customer's billing address and saved.
            // The states are prepared for the configured id even when it is 0.
            if (defaultCountryId > 0)
            {
                var address = await _customerService.GetCustomerBillingAddressAsync(await _workContext.GetCurrentCustomerAsync());
                address.CountryId = defaultCountryId;

                await _addressService.UpdateAddressAsync(address);
            }

            await PrepareAvailableStatesAsync(availableCountries, defaultCountryId, model);
        }

        var settingsModel = new Dictionary<string, bool>();
        // Fills the flag dictionary from the address settings for the view.
        PrepareSettingsModel(_addressSettings, settingsModel);

        await PrepareAvailableCountriesAsync(availableCountries, model);

        model.Add("CountriesSubjectToVat", countriesSubjectToVat);
        model.Add("PersistedBillingAddressFields", _realOnePageCheckoutSettings.PersistedBillingAddressFields);
        model.Add("Settings", settingsModel);
        model.Add("Addresses", models);
        // The view uses this marker to tell the billing picker from the shipping picker.
        model.Add("AddressFor", "Billing");

        return model;
    }

    /// <summary>
    /// Mirrors the billing preparation but uses shipping countries, filters saved addresses on
    /// AllowsShipping, adds no VAT list and marks the result "Shipping". Its database writes go to
    /// the temporary shipping address or to the customer's shipping address.
    /// </summary>
    [NonAction]
    private async Task<Dictionary<string, object>> PrepareShippingCustomerAddressesAsync()
    {
        #region DuplicateCode - Shared with billing customer address preparation

        var models = new List<AddressModelnorveRia>();

        //Prepare all available countries without filtering by the country.
        IList<Country> availableCountries = await (await _countryService.GetAllCountriesForShippingAsync()).WhereAwait(async country => await _storeMappingService.AuthorizeAsync(country)).ToListAsync();

        //Prepare the default/common model.
        var defaultModel = new AddressModelnorveRia();

        await _addressModelFactory.PrepareAddressModelAsync(defaultModel, address: null, excludeProperties: true,
            addressSettings: _addressSettings, loadCountries: async () => await _countryService.GetAllCountriesAsync((await _workContext.GetWorkingLanguageAsync()).Id),
            prePopulateNewAddressWithCustomerFields: false);

        //We take the customer's new address name from the locale resource.
        await PreparenorveRiaModelAsync(defaultModel);
        defaultModel.CustomProperties.Add("FullAddress", await _localizationService.GetResourceAsync("Checkout.NewAddress"));

        models.Add(defaultModel);
        var temporaryShippingAddressId = await _genericAttributeService.GetAttributeAsync<int>(await _workContext.GetCurrentCustomerAsync(), temporaryShippingAddressKey);
        var temporaryBillingAddressId = await _genericAttributeService.GetAttributeAsync<int>(await _workContext.GetCurrentCustomerAsync(), temporaryBillingAddressKey);


        // A saved address is kept when it is neither temporary address and either has no country
        // or has one that is published, allows shipping and is authorized for the store.
        var addresses = await (await _customerService.GetAddressesByCustomerIdAsync((await _workContext.GetCurrentCustomerAsync()).Id))
            .WhereAwait(async a =>
                a.Id != temporaryShippingAddressId &&
                a.Id != temporaryBillingAddressId &&
                (!a.CountryId.HasValue || (await _countryService.GetCountryByAddressAsync(a) is Country country && country.Published && country.AllowsShipping && await _storeMappingService.AuthorizeAsync(country)))
                ).ToListAsync();

        foreach (var address in addresses)
        {
            var addressModel = new AddressModelnorveRia();
            await _addressModelFactory.PrepareAddressModelAsync(addressModel, address, false, _addressSettings);

            await PreparenorveRiaModelAsync(addressModel);

            addressModel.CustomProperties.Add("FullAddress", BuildFullAddress(addressModel));
            models.Add(addressModel);
        }

        var model = new Dictionary<string, object>();

        Address defaultAddress;
        if (_realOnePageCheckoutSettings.PreselectDefaultAddress)
        {
            var customer = await _workContext.GetCurrentCustomerAsync();

            defaultAddress = new Address()
            {
                FirstName = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.FirstNameAttribute),
                LastName = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.LastNameAttribute),
                Email = customer.Email,
                Company = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CompanyAttribute),
                CountryId = await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.CountryIdAttribute) > 0 ? await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.CountryIdAttribute) : null,
                StateProvinceId = await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.StateProvinceIdAttribute) > 0 ? await _genericAttributeService.GetAttributeAsync<int>(customer, NopCustomerDefaults.StateProvinceIdAttribute) : null,
                County = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CountyAttribute),
                City = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CityAttribute),
                Address1 = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.StreetAddressAttribute),
                Address2 = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.StreetAddress2Attribute),
                ZipPostalCode = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.ZipPostalCodeAttribute),
                PhoneNumber = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.PhoneAttribute),
                FaxNumber = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.FaxAttribute),
                CreatedOnUtc = customer.CreatedOnUtc
            };

            // The temporary shipping record is updated before the model is built here, while the
            // billing side builds the model first. Neither step depends on the other.
            var temporaryAddress = await _addressService.GetAddressByIdAsync(temporaryShippingAddressId);
            defaultAddress.CopyTo(temporaryAddress);
            await _addressService.UpdateAddressAsync(temporaryAddress);

            var addressModel = await GetDefaultAddressModelAsync(defaultAddress, availableCountries);

            //The available countries add unnecessary data to the HTML.
            addressModel.AvailableCountries = new List<SelectListItem>();

            model.Add("ShippingAddress", addressModel);
        }

        #endregion

        // When ship-to-same-address is enabled, the preselected shipping address comes from the
        // last order's billing address, even if PreselectLastShippingAddress is off.
        if (_realOnePageCheckoutSettings.PreselectLastShippingAddress || _realOnePageCheckoutSettings.EnableShipToSameAddress)
        {
            if (_realOnePageCheckoutSettings.EnableShipToSameAddress)
            {
                defaultAddress = await GetAddressToPreselectAsync(order => order.BillingAddressId);
            }
            else
            {
                // GetValueOrDefault turns an order without a shipping address into id 0 for the
                // selector.
                defaultAddress = await GetAddressToPreselectAsync(order => order.ShippingAddressId.GetValueOrDefault());
            }

            if (defaultAddress is not null)
            {
                // A found address overwrites the temporary shipping record, including any values
                // copied from the profile above.
                var temporaryAddress = await _addressService.GetAddressByIdAsync(temporaryShippingAddressId);
                defaultAddress.CopyTo(temporaryAddress);
                await _addressService.UpdateAddressAsync(temporaryAddress);
            }

            if (defaultAddress is not null)
            {
                var addressModel = await GetDefaultAddressModelAsync(defaultAddress, availableCountries);

                //The available countries add unnecessary data to the HTML.
                addressModel.AvailableCountries = new List<SelectListItem>();

                // The old entry is removed first because Dictionary.Add would throw on the
                // existing key.
                if (model.ContainsKey("ShippingAddress"))
                {
                    model.Remove("ShippingAddress");
                }

                model.Add("ShippingAddress", addressModel);
            }
        }

        if (!model.ContainsKey("ShippingAddress"))
        {
            // With ship-to-same-address on, the billing default country is used so both sides
            // start in the same country. For example, with billing default 5 and shipping default
            // 7, the value is 5.
            int defaultCountryId = _realOnePageCheckoutSettings.EnableShipToSameAddress ? _realOnePageCheckoutSettings.DefaultBillingCountryId : _realOnePageCheckoutSettings.DefaultShippingCountryId;

            if (defaultCountryId > 0)
            {
                // Only a positive id is written to the customer's shipping address and saved. The
                // states are still prepared for the chosen id when it is 0.
                var customerShippingAddress = await _customerService.GetCustomerShippingAddressAsync(await _workContext.GetCurrentCustomerAsync());
                customerShippingAddress.CountryId = defaultCountryId;

                await _addressService.UpdateAddressAsync(customerShippingAddress);
            }

            await PrepareAvailableStatesAsync(availableCountries, defaultCountryId, model);
        }
        var settingsModel = new Dictionary<string, bool>();
        // Uses the same address settings flags as the billing side.
        PrepareSettingsModel(_addressSettings, settingsModel);

        await PrepareAvailableCountriesAsync(availableCountries, model);

        model.Add("PersistedShippingAddressFields", _realOnePageCheckoutSettings.PersistedShippingAddressFields);
        model.Add("Settings", settingsModel);
        model.Add("Addresses", models);
        // The view uses this marker to tell the shipping picker from the billing picker.
        model.Add("AddressFor", "Shipping");

        return model;
    }
}
