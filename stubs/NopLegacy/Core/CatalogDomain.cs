// Stand-in for the older host platform: the catalog's entities and settings that the catalog pages
// and the catalog filters use: variants with special prices, availability, tax and tier prices,
// specification and product attributes, tags, category templates, price ranges and sorting, the
// currency, tax and discounts. A navigation property reads its rows from the in-memory repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Configuration;
using Nop.Data;

namespace Nop.Data
{
    internal static class MemoryRelations
    {
        internal static List<T> Rows<T>(Func<T, bool> predicate) where T : Nop.Core.BaseEntity
        {
            lock (MemoryStore.Lock)
                return MemoryStore.RowsOf(typeof(T)).Cast<T>().Where(predicate).ToList();
        }
    }
}

namespace Nop.Core.Domain.Catalog
{
    public partial class Product
    {
        private ICollection<ProductTag> productTags;

        public DateTime? AvailableStartDateTimeUtc { get; set; }
        public DateTime? AvailableEndDateTimeUtc { get; set; }

        /// <summary>
        /// Unlike the platform's Entity Framework collection, this list is built anew from the
        /// in-memory store on each read, so adding to it or removing from it changes no stored row;
        /// the same holds for the other collections here read through MemoryRelations.
        /// </summary>
        public virtual ICollection<ProductVariant> ProductVariants
        {
            get { return MemoryRelations.Rows<ProductVariant>(pv => pv.ProductId == Id).OrderBy(pv => pv.DisplayOrder).ToList(); }
        }

        public virtual ICollection<ProductCategory> ProductCategories
        {
            get
            {
                var rows = MemoryRelations.Rows<ProductCategory>(pc => pc.ProductId == Id).OrderBy(pc => pc.DisplayOrder).ToList();
                foreach (var row in rows)
                    row.Category = MemoryRelations.Rows<Category>(c => c.Id == row.CategoryId).FirstOrDefault();
                return rows;
            }
        }

        public virtual ICollection<ProductManufacturer> ProductManufacturers
        {
            get
            {
                var rows = MemoryRelations.Rows<ProductManufacturer>(pm => pm.ProductId == Id).OrderBy(pm => pm.DisplayOrder).ToList();
                foreach (var row in rows)
                    row.Manufacturer = MemoryRelations.Rows<Manufacturer>(m => m.Id == row.ManufacturerId).FirstOrDefault();
                return rows;
            }
        }

        public virtual ICollection<ProductSpecificationAttribute> ProductSpecificationAttributes
        {
            get { return MemoryRelations.Rows<ProductSpecificationAttribute>(psa => psa.ProductId == Id); }
        }

        /// <summary>
        /// The product's tags (kept on the product).
        /// </summary>
        public virtual ICollection<ProductTag> ProductTags
        {
            get { return productTags ?? (productTags = new List<ProductTag>()); }
            set { productTags = value; }
        }
    }

    public partial class ProductVariant
    {
        public string Description { get; set; }
        public decimal? SpecialPrice { get; set; }
        public DateTime? SpecialPriceStartDateTimeUtc { get; set; }
        public DateTime? SpecialPriceEndDateTimeUtc { get; set; }
        public DateTime? AvailableStartDateTimeUtc { get; set; }
        public DateTime? AvailableEndDateTimeUtc { get; set; }
        public bool IsTaxExempt { get; set; }
        public int TaxCategoryId { get; set; }

        public virtual Product Product
        {
            get { return MemoryRelations.Rows<Product>(p => p.Id == ProductId).FirstOrDefault(); }
        }

        public virtual ICollection<TierPrice> TierPrices
        {
            get { return MemoryRelations.Rows<TierPrice>(tp => tp.ProductVariantId == Id); }
        }
    }

    public partial class Category
    {
        public int CategoryTemplateId { get; set; }
        public int PageSize { get; set; }
        public bool AllowCustomersToSelectPageSize { get; set; }
        public string PageSizeOptions { get; set; }

        /// <summary>
        /// The category's own price ranges, e.g. "-500;500-1000;1000-".
        /// </summary>
        public string PriceRanges { get; set; }
    }

    public class CategoryTemplate : BaseEntity
    {
        public string Name { get; set; }
        public string ViewPath { get; set; }
    }

    public class SpecificationAttribute : BaseEntity
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class SpecificationAttributeOption : BaseEntity
    {
        public int SpecificationAttributeId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Whether the option is offered in the store's filters.
        /// </summary>
        public bool Filterable { get; set; }

        public virtual SpecificationAttribute SpecificationAttribute
        {
            get { return MemoryRelations.Rows<SpecificationAttribute>(sa => sa.Id == SpecificationAttributeId).FirstOrDefault(); }
        }

        public virtual ICollection<ProductSpecificationAttribute> ProductSpecificationAttributes
        {
            get { return MemoryRelations.Rows<ProductSpecificationAttribute>(psa => psa.SpecificationAttributeOptionId == Id); }
        }
    }

    public class ProductSpecificationAttribute : BaseEntity
    {
        public int ProductId { get; set; }
        public int SpecificationAttributeOptionId { get; set; }
        public int DisplayOrder { get; set; }

        public virtual SpecificationAttributeOption SpecificationAttributeOption
        {
            get { return MemoryRelations.Rows<SpecificationAttributeOption>(o => o.Id == SpecificationAttributeOptionId).FirstOrDefault(); }
        }

        /// <summary>
        /// The attribute of the row's option.
        /// </summary>
        public int SpecificationAttributeId
        {
            get { return SpecificationAttributeOption == null ? 0 : SpecificationAttributeOption.SpecificationAttributeId; }
        }
    }

    public class ProductAttribute : BaseEntity
    {
        public string Name { get; set; }
    }

    public class ProductVariantAttribute : BaseEntity
    {
        public int ProductVariantId { get; set; }
        public int ProductAttributeId { get; set; }
        public int DisplayOrder { get; set; }

        public virtual ProductVariant ProductVariant
        {
            get { return MemoryRelations.Rows<ProductVariant>(pv => pv.Id == ProductVariantId).FirstOrDefault(); }
        }

        public virtual ICollection<ProductVariantAttributeValue> ProductVariantAttributeValues
        {
            get { return MemoryRelations.Rows<ProductVariantAttributeValue>(v => v.ProductVariantAttributeId == Id).OrderBy(v => v.DisplayOrder).ToList(); }
        }
    }

    public class ProductVariantAttributeValue : BaseEntity
    {
        public int ProductVariantAttributeId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class TierPrice : BaseEntity
    {
        public int ProductVariantId { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }

    public class ProductTag : BaseEntity
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// In this stub the class has no members, unlike the platform's related product, which holds
    /// the two product ids and a display order.
    /// </summary>
    public class RelatedProduct : BaseEntity
    {
    }

    public enum ProductSortingEnum
    {
        Position = 0,
        NameAsc = 1,
        NameDesc = 2,
        PriceAsc = 3,
        PriceDesc = 4,
        CreatedOn = 5
    }

    public class PriceRange
    {
        public decimal? From { get; set; }
        public decimal? To { get; set; }
    }

    public class CatalogSettings : ISettings
    {
        public CatalogSettings()
        {
            DefaultProductRatingValue = 5;
        }

        public bool AllowAnonymousUsersToReviewProduct { get; set; }
        public int DefaultProductRatingValue { get; set; }
        public bool ProductReviewsMustBeApproved { get; set; }
        public bool NotifyStoreOwnerAboutNewProductReviews { get; set; }
        public bool CategoryBreadcrumbEnabled { get; set; }
        public bool CompareProductsEnabled { get; set; }

        /// <summary>
        /// "grid" or "list".
        /// </summary>
        public string DefaultViewMode { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Currency : BaseEntity
    {
        public string Name { get; set; }
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The value of one unit of the primary store currency in this currency.
        /// </summary>
        public decimal Rate { get; set; }
        public string DisplayLocale { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Core.Domain.Tax
{
    public enum TaxDisplayType
    {
        IncludingTax = 0,
        ExcludingTax = 1
    }

    public class TaxSettings : ISettings
    {
        public bool PricesIncludeTax { get; set; }
        public TaxDisplayType TaxDisplayType { get; set; }
    }
}

namespace Nop.Core.Domain.Discounts
{
    using Nop.Core.Domain.Catalog;

    /// <summary>
    /// This stub keeps only a name and the lists the discount applies to, unlike the platform's
    /// discount, which also carries its type, percentage or amount and start and end dates; nothing
    /// here yields a discount amount.
    /// </summary>
    public class Discount : BaseEntity
    {
        private ICollection<Category> appliedToCategories;
        private ICollection<ProductVariant> appliedToProductVariants;

        public string Name { get; set; }

        public virtual ICollection<Category> AppliedToCategories
        {
            get { return appliedToCategories ?? (appliedToCategories = new List<Category>()); }
            set { appliedToCategories = value; }
        }

        public virtual ICollection<ProductVariant> AppliedToProductVariants
        {
            get { return appliedToProductVariants ?? (appliedToProductVariants = new List<ProductVariant>()); }
            set { appliedToProductVariants = value; }
        }
    }
}

namespace Nop.Core.Domain.Common
{
    /// <summary>
    /// In this stub the class has no settings, unlike the platform's class of the same name.
    /// </summary>
    public class CommonSettings : ISettings
    {
    }
}

namespace Nop.Core.Domain.Media
{
    /// <summary>
    /// In this stub the class has no settings, unlike the platform's class of the same name.
    /// </summary>
    public class MediaSettings : ISettings
    {
    }
}

namespace Nop.Core.Domain.Localization
{
    public class LocalizationSettings : ISettings
    {
        public int DefaultAdminLanguageId { get; set; }
    }
}

namespace Nop.Core.Domain.Customers
{
    /// <summary>
    /// In this stub the class has no settings, unlike the platform's class of the same name.
    /// </summary>
    public class CustomerSettings : ISettings
    {
    }
}
