/*
 * Defines the admin plugin entry for one-page checkout. The base class receives the menu items, a
 * menu resource key, the system name, a trial flag and a link. This class adds an install step and
 * an update step. On install it turns on the store's one-page checkout order setting. On update to
 * 4.5.10 it writes Buy Now locale strings for two language ids before the base update runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Orders;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure
{
    public class RealOnePageCheckoutPlugin : BaseAdminPluginnorveRia
    {
        #region internal fields for the class
        private readonly OrderSettings _orderSettings;
        private readonly ISettingService _settingService;
        #endregion

        #region ctor

        public RealOnePageCheckoutPlugin(OrderSettings orderSettings,
            ISettingService settingService) : base(Constants.Plugin.MenuItems, "ObneRia.Plugins.RealOnePageCheckout.Admin.Menu.MenuName", "ObneRia.Nop.Plugins.RealOnePageCheckout", Constants.Plugin.IsTrialVersion, "http://www.plugin-vendor.example/one-page-checkout-plugin-for-nopcommerce")
        {
            this._orderSettings = orderSettings;
            this._settingService = settingService;
        }
        #endregion

        #region protected methods

        protected override async Task InstallAdditionalSettingsAsync()
        {
            // An already enabled setting returns early, so nothing is saved.
            if(_orderSettings.OnePageCheckoutEnabled)
            {
                return;
            }

            _orderSettings.OnePageCheckoutEnabled = true;

            // Saving persists the changed order settings object through the setting service.
            await _settingService.SaveSettingAsync(this._orderSettings);
        }
        #endregion

        #region public methods

        public override string GetConfigurationPageUrl()
        {
            // The admin path is appended to StoreLocation, pointing at the Settings action of the
            // plugin's admin controller.
            return this.StoreLocation + "Admin/" + "RealOnePageCheckoutPluginAdmin/Settings";
        }

        public override async Task UpdateAsync(string currentVersion, string targetVersion)
        {
            // Only an exact match on this target version string adds the Buy Now keys; every other
            // target goes straight to the base update.
            if(targetVersion == "4.5.10")
            {
                await this.LocalizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>()
                {
                    { "ObneRia.RealOnePageCheckout.BuyNow", "Buy Now" },

                    { "ObneRia.RealOnePageCheckout.BuyNow.Hint", "Click to go directry to checkout page" }
                }, languageId: 1);

                await this.LocalizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>()
                {
                    { "ObneRia.RealOnePageCheckout.BuyNow", "اشتري الآن" },

                    { "ObneRia.RealOnePageCheckout.BuyNow.Hint", "اضغط للذهاب مباشرة لصفحة الدفع" }
                }, languageId: 2);
            }

            // The base update runs after any locale writes, whatever the target version.
            await base.UpdateAsync(currentVersion, targetVersion);
        }
        #endregion
    }
}
