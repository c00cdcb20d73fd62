// Stand-in for the older host platform: the entities and settings classes the older callers use
// (one product variant per product; a navigation property reads its rows from the in-memory store).
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Configuration;
using Nop.Data;

namespace Nop.Core.Domain.Localization
{
    public interface ILocalizedEntity
    {
    }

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

namespace Nop.Core.Domain.Media
{
    public class Picture : BaseEntity
    {
        public byte[] PictureBinary { get; set; }
        public string MimeType { get; set; }
        public string SeoFilename { get; set; }
        public bool IsNew { get; set; }
    }
}

namespace Nop.Core.Domain.Seo
{
    public interface ISlugSupported
    {
    }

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
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public Guid CustomerGuid { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
        public DateTime CreatedOnUtc { get; set; }

        private ICollection<CustomerRole> _customerRoles;

        public ICollection<CustomerRole> CustomerRoles
        {
            get { return _customerRoles ?? (_customerRoles = new List<CustomerRole>()); }
            set { _customerRoles = value; }
        }

        /// <summary>
        /// The customer's cart and wishlist items (read from the store, as a lazy-loaded navigation).
        /// </summary>
        public virtual ICollection<Nop.Core.Domain.Orders.ShoppingCartItem> ShoppingCartItems
        {
            // The platform's entity holds an Entity Framework navigation collection here. This
            // stub has no setter and looks the items up from the store by CustomerId on each read.
            get { return MemoryRelations.Rows<Nop.Core.Domain.Orders.ShoppingCartItem>(i => i.CustomerId == Id); }
        }
    }

    public class CustomerRole : BaseEntity
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
        public bool Active { get; set; }
    }

    public static class CustomerExtensions
    {
        /// <summary>
        /// Whether the customer is in the active role "Guests".
        /// </summary>
        public static bool IsGuest(this Customer customer)
        {
            return customer.CustomerRoles.Any(r => r.Active && r.SystemName == "Guests");
        }
    }
}

namespace Nop.Core.Domain.Logging
{
    public class ActivityLog : BaseEntity
    {
        public string SystemKeyword { get; set; }
        public int CustomerId { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Cms
{
    public class WidgetSettings : ISettings
    {
        public WidgetSettings()
        {
            ActiveWidgetSystemNames = new List<string>();
        }

        public List<string> ActiveWidgetSystemNames { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    using Nop.Core.Domain.Catalog;

    public enum ShoppingCartType
    {
        ShoppingCart = 1,
        Wishlist = 2
    }

    public class ShoppingCartItem : BaseEntity
    {
        public int CustomerId { get; set; }
        public int ProductVariantId { get; set; }
        public ShoppingCartType ShoppingCartType { get; set; }
        public int Quantity { get; set; }

        public virtual ProductVariant ProductVariant
        {
            // This has no setter, unlike the platform's navigation property. It is looked up by
            // ProductVariantId on each read and gives null when no such variant is stored.
            get { return MemoryRelations.Rows<ProductVariant>(pv => pv.Id == ProductVariantId).FirstOrDefault(); }
        }
    }

    public class ShoppingCartSettings : ISettings
    {
        public bool DisplayCartAfterAddingProduct { get; set; }
        public bool MiniShoppingCartEnabled { get; set; }
    }
}

namespace Nop.Core.Domain
{
    public class StoreInformationSettings : ISettings
    {
        public string StoreName { get; set; }
        public string DefaultStoreTheme { get; set; }
    }
}

namespace Nop.Core.Domain.Catalog
{
    using Nop.Core.Domain.Localization;
    using Nop.Core.Domain.Seo;

    public partial class Category : BaseEntity, ILocalizedEntity, ISlugSupported
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public int ParentCategoryId { get; set; }
        public bool ShowOnHomePage { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class Manufacturer : BaseEntity, ILocalizedEntity, ISlugSupported
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
    }

    public partial class Product : BaseEntity, ILocalizedEntity, ISlugSupported
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public bool ShowOnHomePage { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public bool AllowCustomerReviews { get; set; }
        public int ApprovedRatingSum { get; set; }
        public int NotApprovedRatingSum { get; set; }
        public int ApprovedTotalReviews { get; set; }
        public int NotApprovedTotalReviews { get; set; }
        public string SeName { get; set; }
    }

    public partial class ProductVariant : BaseEntity
    {
        public int ProductId { get; set; }
        public string Name { get; set; }
        public string Sku { get; set; }
        public decimal Price { get; set; }
        public decimal OldPrice { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
        public bool DisableBuyButton { get; set; }
    }

    public class ProductCategory : BaseEntity
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public bool IsFeaturedProduct { get; set; }
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Filled by the category service when it returns the row.
        /// </summary>
        public Category Category { get; set; }
    }

    public class ProductManufacturer : BaseEntity
    {
        public int ProductId { get; set; }
        public int ManufacturerId { get; set; }
        public bool IsFeaturedProduct { get; set; }
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Filled by the manufacturer service and the product's ProductManufacturers when they return the row.
        /// </summary>
        public Manufacturer Manufacturer { get; set; }
    }
}

// The entities and settings of the product page's reviews, topics and messages, and the admin
// area's settings.
namespace Nop.Core.Domain.Catalog
{
    public class CustomerContent : BaseEntity
    {
        public int CustomerId { get; set; }
        public string IpAddress { get; set; }
        public bool IsApproved { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
    }

    public class ProductReview : CustomerContent
    {
        public int ProductId { get; set; }
        public string Title { get; set; }
        public string ReviewText { get; set; }
        public int Rating { get; set; }
        public int HelpfulYesTotal { get; set; }
        public int HelpfulNoTotal { get; set; }
    }

}

namespace Nop.Core.Domain.Topics
{
    using Nop.Core.Domain.Localization;

    public class Topic : BaseEntity, ILocalizedEntity
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}

namespace Nop.Core.Domain.Messages
{
    public class QueuedEmail : BaseEntity
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Common
{
    public class AdminAreaSettings : ISettings
    {
        public AdminAreaSettings()
        {
            GridPageSize = 15;
        }

        public int GridPageSize { get; set; }
    }
}
