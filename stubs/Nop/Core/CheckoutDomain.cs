// Stand-in for the host platform: the entities and settings of addresses, countries, orders,
// discounts, gift cards, reward points, checkout attributes, shipping, payment and tax that the
// one-page checkout uses.
using System;
using System.Collections.Generic;
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Common
{
    public class Address : BaseEntity
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public int? CountryId { get; set; }
        public int? StateProvinceId { get; set; }
        public string County { get; set; }
        public string City { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipPostalCode { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string CustomAttributes { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class AddressAttribute : BaseEntity
    {
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public int AttributeControlTypeId { get; set; }
        public int DisplayOrder { get; set; }

        public Catalog.AttributeControlType AttributeControlType
        {
            get => (Catalog.AttributeControlType)AttributeControlTypeId;
            set => AttributeControlTypeId = (int)value;
        }
    }

    public class AddressAttributeValue : BaseEntity
    {
        public int AddressAttributeId { get; set; }
        public string Name { get; set; }
        public bool IsPreSelected { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class AddressSettings : ISettings
    {
        public bool CompanyEnabled { get; set; } = true;
        public bool CompanyRequired { get; set; }
        public bool StreetAddressEnabled { get; set; } = true;
        public bool StreetAddressRequired { get; set; } = true;
        public bool StreetAddress2Enabled { get; set; } = true;
        public bool StreetAddress2Required { get; set; }
        public bool ZipPostalCodeEnabled { get; set; } = true;
        public bool ZipPostalCodeRequired { get; set; } = true;
        public bool CityEnabled { get; set; } = true;
        public bool CityRequired { get; set; } = true;
        public bool CountyEnabled { get; set; }
        public bool CountyRequired { get; set; }
        public bool CountryEnabled { get; set; } = true;
        public bool StateProvinceEnabled { get; set; } = true;
        public bool PhoneEnabled { get; set; } = true;
        public bool PhoneRequired { get; set; } = true;
        public bool FaxEnabled { get; set; }
        public bool FaxRequired { get; set; }
        public int DefaultCountryId { get; set; }
    }

    public class GenericAttribute : BaseEntity
    {
        public int EntityId { get; set; }
        public string KeyGroup { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class CustomerAddressMapping : BaseEntity
    {
        public int CustomerId { get; set; }
        public int AddressId { get; set; }
    }

    public class CustomerSettings : ISettings
    {
        public bool RequireRegistrationForDownloadableProducts { get; set; }
    }

    public class RewardPointsSettings : ISettings
    {
        public bool Enabled { get; set; } = true;
        public decimal ExchangeRate { get; set; } = 1;
        public int MinimumRewardPointsToUse { get; set; }
    }

    public class RewardPointsHistory : BaseEntity
    {
        public int CustomerId { get; set; }
        public int StoreId { get; set; }
        public int Points { get; set; }
        public int? UsedWithOrderId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Country : BaseEntity, Localization.ILocalizedEntity, Stores.IStoreMappingSupported
    {
        public string Name { get; set; }
        public bool AllowsBilling { get; set; }
        public bool AllowsShipping { get; set; }
        public bool SubjectToVat { get; set; }
        public string TwoLetterIsoCode { get; set; }
        public string ThreeLetterIsoCode { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
        public bool LimitedToStores { get; set; }
    }

    public class StateProvince : BaseEntity, Localization.ILocalizedEntity
    {
        public int CountryId { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    public enum OrderStatus { Pending = 10, Processing = 20, Complete = 30, Cancelled = 40 }

    public class Order : BaseEntity
    {
        public Guid OrderGuid { get; set; }
        public int StoreId { get; set; }
        public int CustomerId { get; set; }
        public int BillingAddressId { get; set; }
        public int? ShippingAddressId { get; set; }
        public int? PickupAddressId { get; set; }
        public bool PickupInStore { get; set; }
        public int OrderStatusId { get; set; }
        public int PaymentStatusId { get; set; }
        public string PaymentMethodSystemName { get; set; }
        public decimal OrderSubtotal { get; set; }
        public decimal OrderShipping { get; set; }
        public decimal PaymentMethodAdditionalFee { get; set; }
        public decimal OrderDiscount { get; set; }
        public decimal OrderTotal { get; set; }
        public string CheckoutAttributesXml { get; set; }
        public string ShippingMethod { get; set; }
        public string ShippingRateComputationMethodSystemName { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class OrderItem : BaseEntity
    {
        public int OrderId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Price { get; set; }
    }

    public class CheckoutAttribute : BaseEntity, Localization.ILocalizedEntity, Stores.IStoreMappingSupported
    {
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public bool ShippableProductRequired { get; set; }
        public int AttributeControlTypeId { get; set; }
        public int DisplayOrder { get; set; }
        public bool LimitedToStores { get; set; }
        public string ConditionAttributeXml { get; set; }

        public Catalog.AttributeControlType AttributeControlType
        {
            get => (Catalog.AttributeControlType)AttributeControlTypeId;
            set => AttributeControlTypeId = (int)value;
        }
    }

    public class CheckoutAttributeValue : BaseEntity, Localization.ILocalizedEntity
    {
        public int CheckoutAttributeId { get; set; }
        public string Name { get; set; }
        public decimal PriceAdjustment { get; set; }
        public bool IsPreSelected { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class GiftCard : BaseEntity
    {
        public decimal Amount { get; set; }
        public bool IsGiftCardActivated { get; set; }
        public string GiftCardCouponCode { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class GiftCardUsageHistory : BaseEntity
    {
        public int GiftCardId { get; set; }
        public int UsedWithOrderId { get; set; }
        public decimal UsedValue { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class OrderSettings : ISettings
    {
        public bool OnePageCheckoutEnabled { get; set; }
        public bool CheckoutDisabled { get; set; }
        public bool AnonymousCheckoutAllowed { get; set; } = true;
        public bool DisableBillingAddressCheckoutStep { get; set; }
        public int MinimumOrderPlacementInterval { get; set; } = 30;
        public bool TermsOfServiceOnOrderConfirmPage { get; set; }
        public bool TermsOfServiceOnShoppingCartPage { get; set; }
    }

    public class ShoppingCartSettings : ISettings
    {
        public int MaximumShoppingCartItems { get; set; } = 1000;
    }
}

namespace Nop.Core.Domain.Discounts
{
    /// <summary>
    /// This Discount has no discount type, cumulative flag, maximum discount amount or usage
    /// limitation, which nopCommerce's Discount carries. The stub's services treat every discount
    /// as a coupon-style discount on the cart subtotal.
    /// </summary>
    public class Discount : BaseEntity
    {
        public string Name { get; set; }
        public bool UsePercentage { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal DiscountAmount { get; set; }
        public bool RequiresCouponCode { get; set; }
        public string CouponCode { get; set; }
        public bool IsActive { get; set; } = true;
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Shipping
{
    public class ShippingOption
    {
        public string ShippingRateComputationMethodSystemName { get; set; }
        public decimal Rate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class PickupPoint
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProviderSystemName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string StateAbbreviation { get; set; }
        public string CountryCode { get; set; }
        public string ZipPostalCode { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public decimal PickupFee { get; set; }
        public string OpeningHours { get; set; }
        public int DisplayOrder { get; set; }
        public int TransitDays { get; set; }
    }

    public class ShippingSettings : ISettings
    {
        /// <summary>
        /// Both lists start with the stub's own shipping method and pickup provider, so these are
        /// active without any stored settings. nopCommerce's ShippingSettings starts both lists
        /// empty.
        /// </summary>
        public List<string> ActiveShippingRateComputationMethodSystemNames { get; set; } = new() { "Shipping.StandIn" };
        public List<string> ActivePickupPointProviderSystemNames { get; set; } = new() { "Pickup.StandIn" };
        public bool AllowPickupInStore { get; set; }
        public bool DisplayPickupPointsOnMap { get; set; }
        public string GoogleMapsApiKey { get; set; }
        public bool EstimateShippingCartPageEnabled { get; set; } = true;
        /// <summary>The stand-in shipping method's rate for each item of the cart.</summary>
        public decimal StandInRatePerItem { get; set; } = 2.5m;
    }
}

namespace Nop.Core.Domain.Tax
{
    public enum TaxBasedOn { DefaultAddress = 0, BillingAddress = 1, ShippingAddress = 2 }

    public enum VatNumberStatus { Unknown = 0, Empty = 10, Valid = 20, Invalid = 30 }
}

namespace Nop.Core.Domain.Payments
{
    /// <summary>
    /// Only three payment statuses exist here. nopCommerce's PaymentStatus also has
    /// PartiallyRefunded, Refunded and Voided.
    /// </summary>
    public enum PaymentStatus { Pending = 10, Authorized = 20, Paid = 30 }
}

namespace Nop.Core.Domain.Localization
{
    public class LocalizationSettings : ISettings
    {
        public int DefaultAdminLanguageId { get; set; }
    }
}

namespace Nop.Core.Domain.Security
{
    public class CaptchaSettings : ISettings
    {
        public bool Enabled { get; set; }
    }
}

