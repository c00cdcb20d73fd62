// Stand-in for the host platform: the entities and settings classes this repository's code uses (plain classes).
using System;
using System.Collections.Generic;
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Security
{
    public interface IAclSupported { bool SubjectToAcl { get; set; } }

    public class AclRecord : BaseEntity
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public int CustomerRoleId { get; set; }
    }

    public class PermissionRecord : BaseEntity
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
        public string Category { get; set; }
    }

    public class PermissionRecordCustomerRoleMapping : BaseEntity
    {
        public int PermissionRecordId { get; set; }
        public int CustomerRoleId { get; set; }
    }
}

namespace Nop.Core.Domain.Stores
{
    public interface IStoreMappingSupported { bool LimitedToStores { get; set; } }

    public class Store : BaseEntity
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public bool SslEnabled { get; set; }
        public string Hosts { get; set; }
        public int DefaultLanguageId { get; set; }
        public int DisplayOrder { get; set; }
        public string CompanyName { get; set; }
    }

    public class StoreMapping : BaseEntity
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Localization
{
    public interface ILocalizedEntity { }

    public class Language : BaseEntity
    {
        public string Name { get; set; }
        public string LanguageCulture { get; set; }
        public string UniqueSeoCode { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class LocaleStringResource : BaseEntity
    {
        public int LanguageId { get; set; }
        public string ResourceName { get; set; }
        public string ResourceValue { get; set; }
    }

    public class LocalizedProperty : BaseEntity
    {
        public int EntityId { get; set; }
        public int LanguageId { get; set; }
        public string LocaleKeyGroup { get; set; }
        public string LocaleKey { get; set; }
        public string LocaleValue { get; set; }
    }
}

namespace Nop.Core.Domain.Seo
{
    public interface ISlugSupported { }

    public class UrlRecord : BaseEntity
    {
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public string Slug { get; set; }
        public bool IsActive { get; set; }
        public int LanguageId { get; set; }
    }
}

namespace Nop.Core.Domain.Configuration
{
    public class Setting : BaseEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int StoreId { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public Guid CustomerGuid { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public bool IsSystemAccount { get; set; }
        public string SystemName { get; set; }
        public int VendorId { get; set; }
        public int RegisteredInStoreId { get; set; }
        public int? BillingAddressId { get; set; }
        public int? ShippingAddressId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class CustomerRole : BaseEntity
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
        public bool Active { get; set; }
        public bool IsSystemRole { get; set; }
    }

    public class CustomerCustomerRoleMapping : BaseEntity
    {
        public int CustomerId { get; set; }
        public int CustomerRoleId { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Currency : BaseEntity
    {
        public string Name { get; set; }
        public string CurrencyCode { get; set; }
        public decimal Rate { get; set; }
        public string DisplayLocale { get; set; }
        public string CustomFormatting { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Core.Domain.Vendors
{
    public class Vendor : BaseEntity, Localization.ILocalizedEntity, Seo.ISlugSupported
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public int PictureId { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Core.Domain.Media
{
    public class Picture : BaseEntity
    {
        public string MimeType { get; set; }
        public string SeoFilename { get; set; }
        public string AltAttribute { get; set; }
        public string TitleAttribute { get; set; }
        public bool IsNew { get; set; }
        public string VirtualPath { get; set; }
    }

    public class PictureBinary : BaseEntity
    {
        public int PictureId { get; set; }
        public byte[] BinaryData { get; set; }
    }

    public class MediaSettings : ISettings
    {
        public int AvatarPictureSize { get; set; } = 120;
        public int ProductThumbPictureSize { get; set; } = 415;
        public int ProductDetailsPictureSize { get; set; } = 550;
        public int ProductThumbPictureSizeOnProductDetailsPage { get; set; } = 100;
        public int CategoryThumbPictureSize { get; set; } = 450;
        public int ManufacturerThumbPictureSize { get; set; } = 420;
        public int VendorThumbPictureSize { get; set; } = 450;
        public int CartThumbPictureSize { get; set; } = 80;
        public int MiniCartThumbPictureSize { get; set; } = 70;
        public int ImageSquarePictureSize { get; set; } = 32;
        public int MaximumImageSize { get; set; } = 1980;
        public bool DefaultPictureZoomEnabled { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    using Nop.Core.Domain.Localization;
    using Nop.Core.Domain.Security;
    using Nop.Core.Domain.Seo;
    using Nop.Core.Domain.Stores;

    public class Product : BaseEntity, ILocalizedEntity, ISlugSupported, IAclSupported, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string Sku { get; set; }
        public decimal Price { get; set; }
        public decimal OldPrice { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public bool ShowOnHomepage { get; set; }
        public bool VisibleIndividually { get; set; } = true;
        public bool MarkAsNew { get; set; }
        public bool IsShipEnabled { get; set; }
        public bool IsDownload { get; set; }
        public bool IsTaxExempt { get; set; }
        public int StockQuantity { get; set; }
        public int DisplayOrder { get; set; }
        public int VendorId { get; set; }
        public bool SubjectToAcl { get; set; }
        public bool LimitedToStores { get; set; }
        public DateTime? AvailableStartDateTimeUtc { get; set; }
        public DateTime? AvailableEndDateTimeUtc { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public ProductType ProductType { get; set; }
        public int ParentGroupedProductId { get; set; }
        public bool CustomerEntersPrice { get; set; }
        public bool CallForPrice { get; set; }
        public bool HasTierPrices { get; set; }
        public ManageInventoryMethod ManageInventoryMethod { get; set; }
        public bool AvailableForPreOrder { get; set; }
        public bool IsFreeShipping { get; set; }
        public DateTime? MarkAsNewStartDateTimeUtc { get; set; }
        public DateTime? MarkAsNewEndDateTimeUtc { get; set; }
    }

    public class Category : BaseEntity, ILocalizedEntity, ISlugSupported, IAclSupported, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int ParentCategoryId { get; set; }
        public int PictureId { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
        public bool IncludeInTopMenu { get; set; }
        public bool ShowOnHomepage { get; set; }
        public bool SubjectToAcl { get; set; }
        public bool LimitedToStores { get; set; }
    }

    public class Manufacturer : BaseEntity, ILocalizedEntity, ISlugSupported, IAclSupported, IStoreMappingSupported
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int PictureId { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
        public bool SubjectToAcl { get; set; }
        public bool LimitedToStores { get; set; }
    }

    public class ProductCategory : BaseEntity
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public bool IsFeaturedProduct { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductManufacturer : BaseEntity
    {
        public int ProductId { get; set; }
        public int ManufacturerId { get; set; }
        public bool IsFeaturedProduct { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductPicture : BaseEntity
    {
        public int ProductId { get; set; }
        public int PictureId { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class ProductAttribute : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public enum AttributeControlType
    {
        DropdownList = 1,
        RadioList = 2,
        Checkboxes = 3,
        TextBox = 4,
        /// <summary>
        /// The platform stores colour squares as 40 and image squares as 45, and also has
        /// Datepicker (20) and FileUpload (30). Ids saved under this enum do not match those.
        /// </summary>
        ColorSquares = 5,
        ImageSquares = 6,
        MultilineTextbox = 10,
        ReadonlyCheckboxes = 50
    }

    public class ProductAttributeMapping : BaseEntity, ILocalizedEntity
    {
        public int ProductId { get; set; }
        public int ProductAttributeId { get; set; }
        public string TextPrompt { get; set; }
        public bool IsRequired { get; set; }
        public int AttributeControlTypeId { get; set; }
        public int DisplayOrder { get; set; }

        public AttributeControlType AttributeControlType
        {
            get => (AttributeControlType)AttributeControlTypeId;
            set => AttributeControlTypeId = (int)value;
        }
    }

    public class ProductAttributeValue : BaseEntity, ILocalizedEntity
    {
        public int ProductAttributeMappingId { get; set; }
        public string Name { get; set; }
        public string ColorSquaresRgb { get; set; }
        public int ImageSquaresPictureId { get; set; }
        public decimal PriceAdjustment { get; set; }
        public bool PriceAdjustmentUsePercentage { get; set; }
        public bool IsPreSelected { get; set; }
        public int DisplayOrder { get; set; }
        public int PictureId { get; set; }
    }

    public class ProductAttributeCombination : BaseEntity
    {
        public int ProductId { get; set; }
        public string AttributesXml { get; set; }
        public string Sku { get; set; }
        public int StockQuantity { get; set; }
    }

    public class SpecificationAttribute : BaseEntity, ILocalizedEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class SpecificationAttributeOption : BaseEntity, ILocalizedEntity
    {
        public int SpecificationAttributeId { get; set; }
        public string Name { get; set; }
        public string ColorSquaresRgb { get; set; }
        public int DisplayOrder { get; set; }
    }

    public enum ProductSortingEnum
    {
        Position = 0,
        NameAsc = 5,
        NameDesc = 6,
        PriceAsc = 10,
        PriceDesc = 11,
        CreatedOn = 15
    }

    public class CatalogSettings : ISettings
    {
        public bool IgnoreAcl { get; set; }
        public bool IgnoreStoreLimitations { get; set; }
        public bool ShowCategoryProductNumberIncludingSubcategories { get; set; }
        public bool IncludeFeaturedProductsInNormalLists { get; set; }
        public int DefaultCategoryPageSize { get; set; } = 6;
    }
}

namespace Nop.Core.Domain.Topics
{
    public class Topic : BaseEntity, Localization.ILocalizedEntity, Seo.ISlugSupported, Stores.IStoreMappingSupported, Security.IAclSupported
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool Published { get; set; } = true;
        public bool IncludeInTopMenu { get; set; }
        public int DisplayOrder { get; set; }
        public bool LimitedToStores { get; set; }
        public bool SubjectToAcl { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    public enum ShoppingCartType
    {
        ShoppingCart = 1,
        Wishlist = 2
    }

    public class ShoppingCartItem : BaseEntity
    {
        public int StoreId { get; set; }
        public int CustomerId { get; set; }
        public int ProductId { get; set; }
        public int ShoppingCartTypeId { get; set; }
        public int Quantity { get; set; }
        public string AttributesXml { get; set; }
        public decimal CustomerEnteredPrice { get; set; }
        public DateTime? RentalStartDateUtc { get; set; }
        public DateTime? RentalEndDateUtc { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }

        public ShoppingCartType ShoppingCartType
        {
            get => (ShoppingCartType)ShoppingCartTypeId;
            set => ShoppingCartTypeId = (int)value;
        }
    }
}

namespace Nop.Core.Domain.Common
{
    public class CommonSettings : ISettings
    {
        public bool UseStoredProcedureForLoadingCategories { get; set; }
    }
}

namespace Nop.Core.Domain.Cms
{
    public class WidgetSettings : ISettings
    {
        public List<string> ActiveWidgetSystemNames { get; set; } = new();
    }
}

namespace Nop.Core.Domain.Blogs
{
    public class BlogPost : BaseEntity, Seo.ISlugSupported, Stores.IStoreMappingSupported
    {
        public int LanguageId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string BodyOverview { get; set; }
        public string Tags { get; set; }
        public bool AllowComments { get; set; }
        public bool IncludeInSitemap { get; set; } = true;
        public bool LimitedToStores { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}
