/*
 * Registers the plugin as an admin plugin with a single menu entry for its settings page. Install
 * saves the store's DisplayCartAfterAddingProduct value into NopSettingsCache and then forces the
 * store option off, and uninstall writes the saved value back. Example: a store value of true is
 * cached as true, reads false while the plugin is installed, and is true again after uninstall.
 */
using System.Collections.Generic;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Plugins.AjaxCart.MVC;
using Nop.Core.Configuration;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.AjaxCart.Plugin
{
    public class AjaxCartPlugin : BaseAdminPluginnorveRia
    {
        /// <summary>
        /// Static, so all instances share this list; the path's first segment is the same string as
        /// PluginNames.PluginFolderName, written as a literal.
        /// </summary>
        private static readonly List<MenuItemnorveRia> menuItems = new List<MenuItemnorveRia>()
        {
            new MenuItemnorveRia()
            {
                SubMenuName = "Ajax Cart Settings",
                SubMenuRelativePath = "ObneRia.Nop.Plugins.AjaxCart/NopAjaxCartAdmin/Settings"
            }
        };

        /// <summary>
        /// The friendly name is a literal equal to PluginNames.PluginFriendlyName, and the last
        /// base argument is null.
        /// </summary>
        public AjaxCartPlugin()
            : base(AjaxCartPlugin.menuItems, "Nop Ajax Cart", PluginNames.PluginSystemName, null)
        {
        }

        protected override void InstallAdditionalSettings()
        {
            var shoppingCartSettingsConfiguration = EngineContext.Current.Resolve<IConfigurationProvider<ShoppingCartSettings>>();
            var shoppingCartSettings = shoppingCartSettingsConfiguration.Settings;

            // The store's value must be copied and saved here before it is overwritten below;
            // reversing the order would cache false and lose the original.
            var nopSettingsConfigurationProvider = EngineContext.Current.Resolve<IConfigurationProvider<NopSettingsCache>>();
            var nopSettings = nopSettingsConfigurationProvider.Settings;
            nopSettings.DisplayCartAfterAddingProduct = shoppingCartSettings.DisplayCartAfterAddingProduct;
            nopSettingsConfigurationProvider.SaveSettings(nopSettings);

            shoppingCartSettings.DisplayCartAfterAddingProduct = false;
            shoppingCartSettingsConfiguration.SaveSettings(shoppingCartSettings);
        }

        protected override void UninstallAdditionalSettings()
        {
            var shoppingCartSettingsConfiguration = EngineContext.Current.Resolve<IConfigurationProvider<ShoppingCartSettings>>();
            var shoppingCartSettings = shoppingCartSettingsConfiguration.Settings;

            var nopSettingsConfigurationProvider = EngineContext.Current.Resolve<IConfigurationProvider<NopSettingsCache>>();
            var nopSettings = nopSettingsConfigurationProvider.Settings;
            // Restores the value cached at install, and only the shopping cart settings are saved
            // afterwards.
            shoppingCartSettings.DisplayCartAfterAddingProduct = nopSettings.DisplayCartAfterAddingProduct;

            shoppingCartSettingsConfiguration.SaveSettings(shoppingCartSettings);
        }
    }
}
