/*
 * Holds the plugin's checkout settings as an admin-side model derived from BaseNopModel. Each
 * setting that has a NopResourceDisplayName label, whose argument is a locale resource key, is
 * paired with a bool of the same name plus the _OverrideForStore suffix. The pairing rests on the
 * names alone: the type has no logic tying a flag to its value. The last few properties, such as
 * AvailableAddressFields, TaxBasedOn and Theme, have neither a label nor a flag. The constructor
 * fills every list property, so a new instance starts with empty lists rather than null ones.
 */
using System.Collections.Generic;
using Nop.Core.Domain.Tax;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Models
{
    /// <summary>
    /// The type representing real one page checkout general settings model.
    /// </summary>
    public record RealOnePageCheckoutSettingsModel : BaseNopModel
    {
        #region Ctors

        /// <summary>
        /// Every IList property is assigned here, AvailableAddressFields included, so a newly built
        /// model exposes no null list and callers can call Add or enumerate at once. Scalar
        /// properties keep their language defaults: false for the bools, 0 for the ints and null
        /// for the strings.
        /// </summary>
        public RealOnePageCheckoutSettingsModel()
        {
            this.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate = new List<string>();
            this.AjaxUpdateShippingMethodsOnAddressFieldsUpdate = new List<string>();
            this.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange = new List<string>();
            this.PersistedBillingAddressFields = new List<string>();
            this.PersistedShippingAddressFields = new List<string>();
            this.AvailableAddressFields = new List<string>();
        }

        #endregion

        #region Properties

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.EnableRealOnePageCheckout")]
        public bool EnableRealOnePageCheckout { get; set; }

        /// <summary>
        /// The flag is stored apart from EnableRealOnePageCheckout, so setting the value does not
        /// change the flag and setting the flag does not change the value.
        /// </summary>
        public bool EnableRealOnePageCheckout_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.DisableShoppingCart")]
        public bool DisableShoppingCart { get; set; }

        public bool DisableShoppingCart_OverrideForStore { get; set; }

        /// <summary>
        /// This flag comes before its setting, unlike the other pairs. Only the shared name links
        /// the two properties, so their order in the class has no effect.
        /// </summary>
        public bool PreselectDefaultAddress_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.PreselectDefaultAddress")]
        public bool PreselectDefaultAddress { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.PreselectLastBillingAddress")]
        public bool PreselectLastBillingAddress { get; set; }

        public bool PreselectLastBillingAddress_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.PreselectLastShippingAddress")]
        public bool PreselectLastShippingAddress { get; set; }

        public bool PreselectLastShippingAddress_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.EnableShipToSameAddress")]
        public bool EnableShipToSameAddress { get; set; }

        public bool EnableShipToSameAddress_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.DefaultBillingCountryId")]
        public int DefaultBillingCountryId { get; set; }

        public bool DefaultBillingCountryId_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.DefaultShippingCountryId")]
        public int DefaultShippingCountryId { get; set; }

        public bool DefaultShippingCountryId_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.FlyoutCartPanelSelector")]
        public string FlyoutCartPanelSelector { get; set; }

        public bool FlyoutCartPanelSelector_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.ShoppingCartMenuLinkSelector")]
        public string ShoppingCartMenuLinkSelector { get; set; }

        public bool ShoppingCartMenuLinkSelector_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate")]
        public IList<string> AjaxUpdatePaymentMethodsOnAddressFieldsUpdate { get; set; }

        public bool AjaxUpdatePaymentMethodsOnAddressFieldsUpdate_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdateShippingMethodsOnAddressFieldsUpdate")]
        public IList<string> AjaxUpdateShippingMethodsOnAddressFieldsUpdate { get; set; }

        public bool AjaxUpdateShippingMethodsOnAddressFieldsUpdate_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdateShippingMethodsOnCartUpdate")]
        public bool AjaxUpdateShippingMethodsOnCartUpdate { get; set; }

        public bool AjaxUpdateShippingMethodsOnCartUpdate_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdateOrderTotalOnPaymentMethodsUpdate")]
        public bool AjaxUpdateOrderTotalOnPaymentMethodsUpdate { get; set; }

        public bool AjaxUpdateOrderTotalOnPaymentMethodsUpdate_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdateOrderTotalOnShippingMethodsUpdate")]
        public bool AjaxUpdateOrderTotalOnShippingMethodsUpdate { get; set; }

        public bool AjaxUpdateOrderTotalOnShippingMethodsUpdate_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange")]
        public IList<string> AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange { get; set; }

        public bool AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.ShowEstimateShipping")]
        public bool ShowEstimateShipping { get; set; }

        public bool ShowEstimateShipping_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.ShowDiscountBox")]
        public bool ShowDiscountBox { get; set; }

        public bool ShowDiscountBox_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.ShowGiftCardBox")]
        public bool ShowGiftCardBox { get; set; }

        public bool ShowGiftCardBox_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.PersistedBillingAddressFields")]
        public IList<string> PersistedBillingAddressFields { get; set; }

        public bool PersistedBillingAddressFields_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RealOnePageCheckout.Admin.Settings.PersistedShippingAddressFields")]
        public IList<string> PersistedShippingAddressFields { get; set; }

        public bool PersistedShippingAddressFields_OverrideForStore { get; set; }

        /// <summary>
        /// Has no display label and no override flag, unlike the list settings above. It is still
        /// set to an empty list in the constructor.
        /// </summary>
        public IList<string> AvailableAddressFields { get; set; }

        /// <summary>
        /// Typed with the TaxBasedOn enum from Nop.Core.Domain.Tax. It has no override flag of its
        /// own.
        /// </summary>
        public TaxBasedOn TaxBasedOn { get; set; }

        public bool IsTrialVersion { get; set; }

        public string Theme { get; set; }

        /// <summary>
        /// An int with no display label or override flag. It sits beside the settings rather than
        /// being one of them.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }

        #endregion
    }
}
