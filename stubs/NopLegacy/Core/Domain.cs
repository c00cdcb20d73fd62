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

        /// <summary>
        /// The customer's cart and wishlist items (read from the store, as a lazy-loaded navigation).
        /// </summary>
        public virtual ICollection<Nop.Core.Domain.Orders.ShoppingCartItem> ShoppingCartItems
        {
            get { return new MemoryRepository<Nop.Core.Domain.Orders.ShoppingCartItem>().Table.Where(i => i.CustomerId == Id).ToList(); }
        }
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

    public class Category : BaseEntity, ILocalizedEntity, ISlugSupported
    {
        public string Name { get; set; }
        public string Description { get; set; }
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
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class Product : BaseEntity, ILocalizedEntity, ISlugSupported
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public bool ShowOnHomePage { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public string SeName { get; set; }

        public virtual ICollection<ProductCategory> ProductCategories
        {
            get { return new MemoryRepository<ProductCategory>().Table.Where(pc => pc.ProductId == Id).OrderBy(pc => pc.DisplayOrder).ToList(); }
        }
    }

    public class ProductVariant : BaseEntity
    {
        public int ProductId { get; set; }
        public string Name { get; set; }
        public string Sku { get; set; }
        public decimal Price { get; set; }
        public decimal OldPrice { get; set; }
        public bool Published { get; set; }
        public bool Deleted { get; set; }
        public int DisplayOrder { get; set; }

        public virtual Product Product
        {
            get { return new MemoryRepository<Product>().GetById(ProductId); }
        }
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
    }
}

namespace Nop.Core.Domain.Catalog
{
    public class CatalogSettings : ISettings
    {
        public bool CategoryBreadcrumbEnabled { get; set; }
        public bool CompareProductsEnabled { get; set; }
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
            get { return new MemoryRepository<ProductVariant>().GetById(ProductVariantId); }
        }
    }

    public class ShoppingCartSettings : ISettings
    {
        public bool MiniShoppingCartEnabled { get; set; }
    }
}

namespace Nop.Core.Domain.Security
{
    public class PermissionRecord : BaseEntity
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
    }
}

namespace Nop.Core.Domain.Common
{
    public class AdminAreaSettings : ISettings
    {
        public int GridPageSize { get; set; }
    }
}
