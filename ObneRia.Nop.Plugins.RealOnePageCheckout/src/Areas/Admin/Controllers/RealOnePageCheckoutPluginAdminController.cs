/*
 * Shows and saves the plugin's settings for the store scope picked in the admin. The GET loads the
 * settings for that scope, maps them into the model, adds the address field list and the host's
 * tax basis, and at a single store asks the scope helper, property by property, whether the store
 * keeps its own value. The POST turns the posted model back into settings, hands each property
 * with its override flag to the same helper, clears the settings cache and redirects back to the
 * GET. Both actions must cover the same properties with the same flag pairings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Tax;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Controllers
{
    /// <summary>
    /// The plugin's settings page, per store scope (zero means all stores).
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RealOnePageCheckout", false)]
    public class RealOnePageCheckoutPluginAdminController : BasenorveRiaAdminController
    {
        /// <summary>
        /// The address fields whose change may update the shipping and payment methods and the totals.
        /// </summary>
        private static readonly IList<string> AddressFields = new List<string>
        {
            "CountryId", "StateProvinceId", "City", "County", "ZipPostalCode", "Address1", "Address2", "Company", "PhoneNumber", "FaxNumber", "Email", "FirstName", "LastName"
        };

        private readonly ISettingService _settingService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// The host's tax settings; only TaxBasedOn is read, to be shown next to the plugin's
        /// options.
        /// </summary>
        private readonly TaxSettings _taxSettings;

        public RealOnePageCheckoutPluginAdminController(ISettingService settingService, ILocalizationService localizationService, TaxSettings taxSettings)
        {
            _settingService = settingService;
            _localizationService = localizationService;
            _taxSettings = taxSettings;
        }

        public async Task<ActionResult> Settings()
        {
            // Read from the admin's current store selection on each request; 0 stands for all
            // stores.
            var storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();
            // Loaded for the scope, so at a single store the model starts from the values that
            // store sees.
            var settings = await _settingService.LoadSettingAsync<RealOnePageCheckoutSettings>(storeScope);
            var model = settings.ToModel();
            model.ActiveStoreScopeConfiguration = storeScope;
            // The same static list instance goes into every model, so nothing downstream may
            // change it.
            model.AvailableAddressFields = AddressFields;
            model.TaxBasedOn = _taxSettings.TaxBasedOn;

            // The override flags mean something only for one store; at scope 0 they are left as
            // ToModel set them.
            if (storeScope > 0)
            {
                // The helper gets the loaded settings, the store and the setting service, and
                // answers per property through a selector, so a renamed property fails to compile
                // here rather than at run time.
                var helper = new StoreScopeSettingsHelper<RealOnePageCheckoutSettings>(settings, storeScope, _settingService);
                // Each line pairs one model flag with one settings property; a flag paired with
                // the wrong property would show another setting's override state, and a property
                // missing here shows none. The POST below must use the same pairs.
                model.EnableRealOnePageCheckout_OverrideForStore = await helper.SettingExistsAsync(x => x.EnableRealOnePageCheckout);
                model.DisableShoppingCart_OverrideForStore = await helper.SettingExistsAsync(x => x.DisableShoppingCart);
                model.PreselectDefaultAddress_OverrideForStore = await helper.SettingExistsAsync(x => x.PreselectDefaultAddress);
                model.PreselectLastBillingAddress_OverrideForStore = await helper.SettingExistsAsync(x => x.PreselectLastBillingAddress);
                model.PreselectLastShippingAddress_OverrideForStore = await helper.SettingExistsAsync(x => x.PreselectLastShippingAddress);
                model.EnableShipToSameAddress_OverrideForStore = await helper.SettingExistsAsync(x => x.EnableShipToSameAddress);
                model.DefaultBillingCountryId_OverrideForStore = await helper.SettingExistsAsync(x => x.DefaultBillingCountryId);
                model.DefaultShippingCountryId_OverrideForStore = await helper.SettingExistsAsync(x => x.DefaultShippingCountryId);
                model.FlyoutCartPanelSelector_OverrideForStore = await helper.SettingExistsAsync(x => x.FlyoutCartPanelSelector);
                model.ShoppingCartMenuLinkSelector_OverrideForStore = await helper.SettingExistsAsync(x => x.ShoppingCartMenuLinkSelector);
                model.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate);
                model.AjaxUpdateShippingMethodsOnAddressFieldsUpdate_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdateShippingMethodsOnAddressFieldsUpdate);
                model.AjaxUpdateShippingMethodsOnCartUpdate_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdateShippingMethodsOnCartUpdate);
                model.AjaxUpdateOrderTotalOnPaymentMethodsUpdate_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdateOrderTotalOnPaymentMethodsUpdate);
                model.AjaxUpdateOrderTotalOnShippingMethodsUpdate_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdateOrderTotalOnShippingMethodsUpdate);
                model.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange_OverrideForStore = await helper.SettingExistsAsync(x => x.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange);
                model.ShowEstimateShipping_OverrideForStore = await helper.SettingExistsAsync(x => x.ShowEstimateShipping);
                model.ShowDiscountBox_OverrideForStore = await helper.SettingExistsAsync(x => x.ShowDiscountBox);
                model.ShowGiftCardBox_OverrideForStore = await helper.SettingExistsAsync(x => x.ShowGiftCardBox);
                model.PersistedBillingAddressFields_OverrideForStore = await helper.SettingExistsAsync(x => x.PersistedBillingAddressFields);
                model.PersistedShippingAddressFields_OverrideForStore = await helper.SettingExistsAsync(x => x.PersistedShippingAddressFields);
            }

            return View("Settings", model);
        }

        /// <summary>
        /// The whole settings object is rebuilt from this model, so every saved value comes from
        /// the posted form.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Settings(RealOnePageCheckoutSettingsModel model)
        {
            // The scope is taken again from the store context, not from the posted
            // ActiveStoreScopeConfiguration.
            var storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();
            // The settings are not loaded from storage first; ToEntity builds them from the model
            // alone.
            var settings = model.ToEntity();
            // Same helper as in the GET, this time over the posted values and with the current
            // scope.
            var helper = new StoreScopeSettingsHelper<RealOnePageCheckoutSettings>(settings, storeScope, _settingService);

            // Each call passes a property's override flag with its selector; the flag must be the
            // one for that property, as in the GET, or one checkbox would steer another setting's
            // storage.
            await helper.SaveStoreSettingAsync(model.EnableRealOnePageCheckout_OverrideForStore, x => x.EnableRealOnePageCheckout);
            await helper.SaveStoreSettingAsync(model.DisableShoppingCart_OverrideForStore, x => x.DisableShoppingCart);
            await helper.SaveStoreSettingAsync(model.PreselectDefaultAddress_OverrideForStore, x => x.PreselectDefaultAddress);
            await helper.SaveStoreSettingAsync(model.PreselectLastBillingAddress_OverrideForStore, x => x.PreselectLastBillingAddress);
            await helper.SaveStoreSettingAsync(model.PreselectLastShippingAddress_OverrideForStore, x => x.PreselectLastShippingAddress);
            await helper.SaveStoreSettingAsync(model.EnableShipToSameAddress_OverrideForStore, x => x.EnableShipToSameAddress);
            await helper.SaveStoreSettingAsync(model.DefaultBillingCountryId_OverrideForStore, x => x.DefaultBillingCountryId);
            await helper.SaveStoreSettingAsync(model.DefaultShippingCountryId_OverrideForStore, x => x.DefaultShippingCountryId);
            await helper.SaveStoreSettingAsync(model.FlyoutCartPanelSelector_OverrideForStore, x => x.FlyoutCartPanelSelector);
            await helper.SaveStoreSettingAsync(model.ShoppingCartMenuLinkSelector_OverrideForStore, x => x.ShoppingCartMenuLinkSelector);
            await helper.SaveStoreSettingAsync(model.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate_OverrideForStore, x => x.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate);
            await helper.SaveStoreSettingAsync(model.AjaxUpdateShippingMethodsOnAddressFieldsUpdate_OverrideForStore, x => x.AjaxUpdateShippingMethodsOnAddressFieldsUpdate);
            await helper.SaveStoreSettingAsync(model.AjaxUpdateShippingMethodsOnCartUpdate_OverrideForStore, x => x.AjaxUpdateShippingMethodsOnCartUpdate);
            await helper.SaveStoreSettingAsync(model.AjaxUpdateOrderTotalOnPaymentMethodsUpdate_OverrideForStore, x => x.AjaxUpdateOrderTotalOnPaymentMethodsUpdate);
            await helper.SaveStoreSettingAsync(model.AjaxUpdateOrderTotalOnShippingMethodsUpdate_OverrideForStore, x => x.AjaxUpdateOrderTotalOnShippingMethodsUpdate);
            await helper.SaveStoreSettingAsync(model.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange_OverrideForStore, x => x.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange);
            await helper.SaveStoreSettingAsync(model.ShowEstimateShipping_OverrideForStore, x => x.ShowEstimateShipping);
            await helper.SaveStoreSettingAsync(model.ShowDiscountBox_OverrideForStore, x => x.ShowDiscountBox);
            await helper.SaveStoreSettingAsync(model.ShowGiftCardBox_OverrideForStore, x => x.ShowGiftCardBox);
            await helper.SaveStoreSettingAsync(model.PersistedBillingAddressFields_OverrideForStore, x => x.PersistedBillingAddressFields);
            await helper.SaveStoreSettingAsync(model.PersistedShippingAddressFields_OverrideForStore, x => x.PersistedShippingAddressFields);

            // Cleared only after every save is awaited, so the redirected GET reads the new values
            // rather than cached ones.
            await _settingService.ClearCacheAsync();
            // The key names a host resource, so the message follows the admin's language.
            SuccessNotification(await _localizationService.GetResourceAsync("Admin.Configuration.Updated"));

            // Redirecting after the post means refreshing the page reloads the form instead of
            // posting it again; storeScope goes along as a route value.
            return RedirectToAction(nameof(Settings), new { storeScope });
        }
    }
}
