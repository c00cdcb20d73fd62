/*
 * Sets up AutoMapper mappings in both directions between the plugin's checkout settings object and
 * its admin settings model. The settings-to-model map fills the model shown on the admin page. It
 * leaves each per-store override flag and the active store scope unmapped, so other code must set
 * them. The model-to-settings map copies edited values back by matching member names.
 */
using AutoMapper;
using Nop.Core.Infrastructure.Mapper;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;

namespace Nop.Plugin.FenriNia.Ixtetia.Infrastructure
{
    /// <summary>
    /// Deriving from Profile lets AutoMapper collect the maps created in the constructor, and the
    /// interface adds the Order value.
    /// </summary>
    public class MapperConfiguration : Profile, IOrderedMapperProfile
    {
        public MapperConfiguration()
        {
            // Each Ignore leaves that model member at its default value after mapping, and stops
            // AutoMapper configuration validation from reporting it as unmapped. Any new override
            // flag added to the model needs its own Ignore here.
            this.CreateMap<RealOnePageCheckoutSettings, RealOnePageCheckoutSettingsModel>()
                .ForMember(model => model.AjaxUpdateOrderTotalBasedOnTaxAddressOnAddressFieldsChange_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.AjaxUpdateOrderTotalOnPaymentMethodsUpdate_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.AjaxUpdateOrderTotalOnShippingMethodsUpdate_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.AjaxUpdatePaymentMethodsOnAddressFieldsUpdate_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.AjaxUpdateShippingMethodsOnAddressFieldsUpdate_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.AjaxUpdateShippingMethodsOnCartUpdate_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.DefaultBillingCountryId_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.DefaultShippingCountryId_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.DisableShoppingCart_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.EnableRealOnePageCheckout_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.EnableShipToSameAddress_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.FlyoutCartPanelSelector_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.PersistedBillingAddressFields_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.PersistedShippingAddressFields_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.PreselectDefaultAddress_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.PreselectLastBillingAddress_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.PreselectLastShippingAddress_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.ShoppingCartMenuLinkSelector_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.ShowDiscountBox_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.ShowEstimateShipping_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.ShowGiftCardBox_OverrideForStore, options => options.Ignore())
                .ForMember(model => model.ActiveStoreScopeConfiguration, options => options.Ignore());

            // Nothing is ignored here because AutoMapper works from destination members.
            // Model-only members such as the override flags and the store scope have no settings
            // counterpart and are simply not read.
            this.CreateMap<RealOnePageCheckoutSettingsModel, RealOnePageCheckoutSettings>();
        }

        /// <summary>
        /// Constant position of this profile among the ordered mapper profiles.
        /// </summary>
        public int Order => 1;
    }
}
