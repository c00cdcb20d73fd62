/*
 * Wires the one-page checkout into routing. It registers RealOnePageCheckout as a duplicate of the
 * ShoppingCart controller with the view locations manager, attaches action filter factories to
 * stock checkout and cart actions, and maps three named routes under the language prefix. Its
 * backward-compatibility step turns older per-field boolean settings into the string-list settings
 * that RealOnePageCheckoutSettings exposes. That step runs for store id 0 and then for each store,
 * and it deletes every old key afterwards. Services are resolved through EngineContext inside each
 * method rather than by constructor injection.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Tax;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Stores;
using Nop.Web.Framework;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Framework.ViewLocations;
using ObneRia.Nop.Plugins.RealOnePageCheckout.ActionFilters;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure
{
    public class RouteProviderOnePage : BaseRouteProvider
    {
        public RouteProviderOnePage() : base(true)
        {
        }

        /// <summary>
        /// Same text as Plugin.SystemName.
        /// </summary>
        protected override string PluginSystemName => "ObneRia.Nop.Plugins.RealOnePageCheckout";

        protected override void RegisterDuplicateControllers(IViewLocationsManager viewLocationsManager) =>
			viewLocationsManager.AddDuplicateControllers(new List<DuplicateControllerInfo>()
			{
				new DuplicateControllerInfo()
				{
					DuplicateControllerName = "RealOnePageCheckout",
					DuplicateOfControllerName = "ShoppingCart"
				}
			});

        protected override void RegisterPluginActionFilters(IList<IFilterProvider> providers)
        {
            // One provider, built with empty arguments, carries all three factories. Each factory
            // is bound to a controller and action pair: Checkout/OnePageCheckout, Checkout/Index
            // and ShoppingCart/Cart.
            var actionFilterProvider = new GeneralActionFilterProvider(string.Empty, string.Empty);
            actionFilterProvider.Add(new OnePageCheckoutActionFilterFactory("Checkout", "OnePageCheckout"));
            actionFilterProvider.Add(new IndexActionFilterFactory("Checkout", "Index"));
            actionFilterProvider.Add(new RedirectIfShoppingCartIsDisabledActionFilterFactory("ShoppingCart", "Cart"));
            providers.Add(actionFilterProvider);
        }

        protected override async Task RegisterRoutesAccessibleByNameAsync(IEndpointRouteBuilder routes)
        {
            // Base routes are registered first. Each plugin route is then prefixed with the
            // language pattern obtained for this route builder.
            await base.RegisterRoutesAccessibleByNameAsync(routes);
            var languagePattern = await GetRouteLanguagePatternAsync(routes);

            // realonepagecheckout/ maps to its own compatibility action. order/checkout/ is the
            // main page that PageRenderingEventConsumer matches. NopOPCFlyoutCart/ maps to the
            // flyout cart action.
            routes.MapControllerRoute("RealOnePageCheckoutBackwardCompatibility", languagePattern + "realonepagecheckout/",
                new { controller = "RealOnePageCheckout", action = "RealOnePageCheckoutBackwardCompatibility" });

            routes.MapControllerRoute("RealOnePageCheckout", languagePattern + "order/checkout/",
               new { controller = "RealOnePageCheckout", action = "RealOnePageCheckout" });

            routes.MapControllerRoute("NopOPCFlyoutCart", languagePattern + "NopOPCFlyoutCart/",
                new { controller = "RealOnePageCheckout", action = "NopOPCFlyoutCart" });
        }

        /// <summary>
        /// The three migrations run in sequence. Each one deletes the old keys it reads, so a later
        /// run finds none and changes nothing.
        /// </summary>
        protected override async Task CheckBackwardCompatibilityAsync()
        {
            await SyncAjaxUpdatePaymentMethodsOnUpdateSettingsAsync();
            await SyncAjaxUpdateShippingMethodsOnUpdateSettingsAsync();
            await SyncAjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChangeSettingsAsync();
        }

        /// <summary>
        /// The old payment toggle covered only the country, so CountryId is added to both the
        /// payment-methods field list and the persisted billing fields.
        /// </summary>
        private async Task SyncAjaxUpdatePaymentMethodsOnUpdateSettingsAsync()
        {
            var storeService = EngineContext.Current.Resolve<IStoreService>();

            var settingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdatepaymentmethodsoncountryupdate",
                "realonepagecheckoutsettings.ajaxupdatepaymentmethodsonaddressfieldsupdate",
                "realonepagecheckoutsettings.persistedbillingaddressfields",
                "CountryId"
            );

            // Store id 0 is migrated first, then each store's own value, so settings at both
            // levels move to the new keys.
            await SyncSettingAsync(settingObject, 0);
            foreach (var store in await storeService.GetAllStoresAsync())
                await SyncSettingAsync(settingObject, store.Id);
        }

        /// <summary>
        /// The four old shipping toggles, for country, state or province, city and postal code,
        /// each feed the shipping-methods field list and the persisted shipping fields.
        /// </summary>
        private async Task SyncAjaxUpdateShippingMethodsOnUpdateSettingsAsync()
        {
            var storeService = EngineContext.Current.Resolve<IStoreService>();

            var CountrySettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsoncountryupdate",
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonaddressfieldsupdate",
                "realonepagecheckoutsettings.persistedshippingaddressfields",
                "CountryId"
            );

            var stateProvinceSettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonstateprovinceupdate",
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonaddressfieldsupdate",
                "realonepagecheckoutsettings.persistedshippingaddressfields",
                "StateProvinceId"
            );

            var citySettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsoncityupdate",
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonaddressfieldsupdate",
                "realonepagecheckoutsettings.persistedshippingaddressfields",
                "City"
            );

            var zipSettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonzipcodeupdate",
                "realonepagecheckoutsettings.ajaxupdateshippingmethodsonaddressfieldsupdate",
                "realonepagecheckoutsettings.persistedshippingaddressfields",
                "ZipPostalCode"
            );

            var settingObjects = new List<Tuple<string, string, string, string>>
            {
                CountrySettingObject,
                stateProvinceSettingObject,
                citySettingObject,
                zipSettingObject
            };

            foreach (var settingObject in settingObjects)
            {
                await SyncSettingAsync(settingObject, 0);
                foreach (var store in await storeService.GetAllStoresAsync())
                    await SyncSettingAsync(settingObject, store.Id);
            }
        }

        private async Task SyncAjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChangeSettingsAsync()
        {
            var storeService = EngineContext.Current.Resolve<IStoreService>();

            // TaxSettings is read when the migration runs, so the list chosen follows the tax
            // basis in force at that moment.
            var taxSettings = EngineContext.Current.Resolve<TaxSettings>();

            string persistedFieldsKey = "realonepagecheckoutsettings.persistedbillingaddressfields";
            // When tax is based on the shipping address, the persisted shipping list is used. Any
            // other TaxBasedOn value keeps the billing list.
            if (taxSettings.TaxBasedOn == TaxBasedOn.ShippingAddress)
            {
                persistedFieldsKey = "realonepagecheckoutsettings.persistedshippingaddressfields";
            }

            var countrySettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateordertotaloncountrychangebasedontaxcountryupdate",
                "realonepagecheckoutsettings.ajaxupdateordertotalbasedontaxaddressonaddressfieldschange",
                persistedFieldsKey,
                "CountryId"
            );

            var stateProvinceSettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateordertotalonstatechangebasedontaxcountryupdate",
                "realonepagecheckoutsettings.ajaxupdateordertotalbasedontaxaddressonaddressfieldschange",
                persistedFieldsKey,
                "StateProvinceId"
            );

            var zipSettingObject = Tuple.Create(
                "realonepagecheckoutsettings.ajaxupdateordertotalonzipchangebasedontaxcountryupdate",
                "realonepagecheckoutsettings.ajaxupdateordertotalbasedontaxaddressonaddressfieldschange",
                persistedFieldsKey,
                "ZipPostalCode"
            );

            // Only country, state or province and postal code have old order-total toggles here;
            // city is not migrated for totals.
            var settingObjects = new List<Tuple<string, string, string, string>>
            {
                countrySettingObject,
                stateProvinceSettingObject,
                zipSettingObject
            };

            foreach (var settingObject in settingObjects)
            {
                await SyncSettingAsync(settingObject, 0);
                foreach (var store in await storeService.GetAllStoresAsync())
                    await SyncSettingAsync(settingObject, store.Id);
            }
        }

        /// <summary>
        /// Item1 is the old boolean key, Item2 the new field-list key, Item3 the persisted-fields
        /// list key, and Item4 the field name to add to both lists.
        /// </summary>
        private async Task SyncSettingAsync(Tuple<string, string, string, string> settingObject, int storeId)
        {
            var settingService = EngineContext.Current.Resolve<ISettingService>();

            string oldSettingKey = settingObject.Item1;
            string newSettingKey = settingObject.Item2;
            string additionalNewSettingKey = settingObject.Item3;
            string newSettingValue = settingObject.Item4;
            
            // Only a stored true migrates; a missing or false old value adds nothing. For example,
            // if ajaxupdateshippingmethodsoncityupdate is true for store 2, "City" is appended to
            // ajaxupdateshippingmethodsonaddressfieldsupdate and to persistedshippingaddressfields
            // for store 2.
            if (await settingService.GetSettingByKeyAsync<bool>(oldSettingKey, default, storeId))
            {
                var newSettingValues = await settingService.GetSettingByKeyAsync<List<string>>(newSettingKey, new List<string>(), storeId);
                // The Contains check keeps each field name at most once, even when several old
                // keys feed the same list.
                if (!newSettingValues.Contains(newSettingValue))
                    newSettingValues.Add(newSettingValue);
                await settingService.SetSettingAsync(newSettingKey, newSettingValues, storeId, true);

                var additionalNewSettingValues = await settingService.GetSettingByKeyAsync<List<string>>(additionalNewSettingKey, new List<string>(), storeId);
                if (!additionalNewSettingValues.Contains(newSettingValue))
                    additionalNewSettingValues.Add(newSettingValue);
                await settingService.SetSettingAsync(additionalNewSettingKey, additionalNewSettingValues, storeId, true);
            }

            // The old key is deleted whether it held true or false, so each key and store is
            // migrated at most once.
            var settingByKey = await settingService.GetSettingAsync(oldSettingKey, storeId);
            if (settingByKey is not null)
            {
                await settingService.DeleteSettingAsync(settingByKey);
            }
        }
    }
}
