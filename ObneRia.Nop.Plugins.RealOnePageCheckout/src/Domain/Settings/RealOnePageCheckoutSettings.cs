using Nop.Core.Configuration;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings
{
    /// <summary>
    /// Represents Real one page checkout plugin settings
    /// </summary>
    public class RealOnePageCheckoutSettings : ISettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether real one page checkout is enabled
        /// </summary>
        public bool EnableRealOnePageCheckout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether shoppingCart is disabled
        /// </summary>
        public bool DisableShoppingCart { get; set; }

        /// <summary>
        /// Gets or sets whether the first element in billing address dropdown list is preselected
        /// </summary>
        public bool PreselectDefaultAddress { get; set; }

        /// <summary>
        /// Gets or sets whether the last billing address is preselected
        /// </summary>
        public bool PreselectLastBillingAddress { get; set; }

        /// <summary>
        /// Gets or sets whether the last shipping address is preselected
        /// </summary>
        public bool PreselectLastShippingAddress { get; set; }

        /// <summary>
        /// Gets or sets whether 'Pickup in store' option is disabled
        /// </summary>
        public bool DoNotPreselectPickupInStore { get; set; }

        /// <summary>
        /// Gets or sets whether the ship to same address checkbox is selected
        /// </summary>
        public bool EnableShipToSameAddress { get; set; }

        /// <summary>
        /// Gets or sets whether the selected country on guest page should be preselected
        /// </summary>
        public int DefaultBillingCountryId { get; set; }

        /// <summary>
        /// Gets or sets whether the selected country on guest page should be preselected
        /// </summary>
        public int DefaultShippingCountryId { get; set; }

        /// <summary>
        /// Gets or sets the selector of the flyout cart jCarousel panel
        /// </summary>
        public string FlyoutCartPanelSelector { get; set; }

        /// <summary>
        /// Gets or sets the selector of the shopping cart menu link selector
        /// </summary>
        public string ShoppingCartMenuLinkSelector { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the payment when some of the specified fields has been changed
        /// </summary>
        public List<string> AjaxUpdatePaymentMethodsOnAddressFieldsUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the shipping when some of the specified fields has been changed
        /// </summary>
        public List<string> AjaxUpdateShippingMethodsOnAddressFieldsUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the shipping method options when cart is updated
        /// </summary>
        public bool AjaxUpdateShippingMethodsOnCartUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the order total when payment methods are updated
        /// </summary>
        public bool AjaxUpdateOrderTotalOnPaymentMethodsUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the order total when shipping methods are updated
        /// </summary>
        public bool AjaxUpdateOrderTotalOnShippingMethodsUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update the order total when some of the specified fields have been changed and they are related to the tax calculation for the page
        /// </summary>
        public List<string> AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should display estimate shipping block
        /// </summary>
        public bool ShowEstimateShipping { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should display discount box block
        /// </summary>
        public bool ShowDiscountBox { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should display giftCard block
        /// </summary>
        public bool ShowGiftCardBox { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should update order totals table when shopping cart totals are updated
        /// </summary>
        public bool UpdateOrderSummaryOnOrderTotalUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether these fields should be saved
        /// </summary>
        public List<string> PersistedBillingAddressFields { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether these fields should be saved
        /// </summary>
        public List<string> PersistedShippingAddressFields { get; set; }
    }
}
