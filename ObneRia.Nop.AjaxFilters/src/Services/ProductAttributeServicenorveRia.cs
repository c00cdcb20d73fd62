/*
 * Finds the product attributes, attribute values and variant attributes that apply to a category's
 * products or to given products, and caches each result under a key made from the arguments. Each
 * method returns null for a zero id or an empty list, builds its key, and on a cache miss runs a
 * LINQ query over the repositories. The category methods first ask the category service for the
 * category and, when subcategories are wanted, its child ids. They then join through variant
 * attributes, products and category mappings. Unless showHiddenProducts is true, products must be
 * published and not deleted, and variants must be inside their availability window.
 */
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Configuration;
using ObneRia.Nop.Services.Catalog;
using System.Linq;
using System;
using System.Collections.Generic;


namespace ObneRia.Nop.AjaxFilters.Services
{
    /// <summary>
    /// Product attribute service
    /// </summary>
    public partial class ProductAttributeServicenorveRia : IProductAttributeServicenorveRia
    {

        #region Constructors

        /// <summary>
        /// Ctor
        /// </summary>
        public ProductAttributeServicenorveRia(IRepository<Product> productRepository,
            IRepository<Category> categoryRepository,
            IRepository<ProductVariant> productVariantRepository,
            IRepository<ProductAttribute> productAttributeRepository,
            IRepository<ProductVariantAttribute> productVariantAttributeRepository,
            IRepository<ProductVariantAttributeValue> productVariantAttributeValueRepository,
            IRepository<ProductCategory> productCategoryRepository,
            ICategoryServicenorveRia categoryServicenorveRia,
            ISettingService settingService,
            ICacheManager cacheManager)
        {
            // Each dependency goes into a readonly field that is set only here.
            this._productRepository = productRepository;
            this._categoryRepository = categoryRepository;
            this._productVariantRepository = productVariantRepository;
            this._productAttributeRepository = productAttributeRepository;
            this._productVariantAttributeRepository = productVariantAttributeRepository;
            this._productVariantAttributeValueRepository = productVariantAttributeValueRepository;
            this._productCategoryRepository = productCategoryRepository;
            this._categoryServicenorveRia = categoryServicenorveRia;
            this._settingService = settingService;
            this._cacheManager = cacheManager;
        }
        #endregion

        #region Fields

        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<ProductVariant> _productVariantRepository;
        private readonly IRepository<ProductAttribute> _productAttributeRepository;
        private readonly IRepository<ProductVariantAttribute> _productVariantAttributeRepository;
        private readonly IRepository<ProductVariantAttributeValue> _productVariantAttributeValueRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly ICategoryServicenorveRia _categoryServicenorveRia;
        private readonly ISettingService _settingService;
        private readonly ICacheManager _cacheManager;
        #endregion

        #region Methods

        /// <summary>
        /// Gets all product attributes by category identifier
        /// </summary>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="includeProductsInSubcategories">Indicates whether to return product attributes of subcategory products.</param>
        /// <returns>Product attributes</returns>
        public virtual IList<ProductAttribute> GetAllProductAttributesByCategoryId(int categoryId, bool includeProductsInSubcategories = false, bool showHiddenProducts = false)
        {
            // A zero category id returns null and caches nothing.
            if (categoryId == 0)
                return null;

            // The time is read before the cache lookup and captured by the factory, so on a miss
            // the date checks use the time of this call; a cache hit returns rows filtered at the
            // earlier time the entry was built.
            DateTime requestTimeUtc = DateTime.UtcNow;

            // All three arguments are in the key; for example, category 7 with subcategories on
            // and hidden products off ends in "-7-True-False".
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.productattributeservicenorveria.getallproductattributesbycategoryid-{0}-{1}-{2}",
                categoryId, includeProductsInSubcategories, showHiddenProducts);

            var productAttributeList = _cacheManager.Get(key, () =>
            {
                // The category is looked up only to decide whether child ids are gathered; a
                // missing category leaves just the direct id to match.
                var category = this._categoryServicenorveRia.GetCategoryById(categoryId);

                // With the flag off or no category found, this array is empty, so only products
                // mapped straight to categoryId count.
                int[] categoryIds = category != null && includeProductsInSubcategories ? (
                    from subCategory in _categoryServicenorveRia.GetAllCategoriesByParentCategoryId(categoryId, showHiddenProducts)
                    select subCategory.Id).ToArray<int>() : new int[0];

                // An attribute appears once per variant attribute, product and category mapping
                // that matches, so an attribute used by ten products yields ten rows before
                // Distinct. The product is reached through pav.ProductVariant. The variant's
                // availability dates are checked, but the variant's own published and deleted
                // flags are not part of this filter.
                var query = (from productAttribute in _productAttributeRepository.Table
                            join pav in _productVariantAttributeRepository.Table on productAttribute.Id equals pav.ProductAttributeId
                            join product in _productRepository.Table on pav.ProductVariant.ProductId equals product.Id
                            join pc in _productCategoryRepository.Table on product.Id equals pc.ProductId
                            where (categoryId == pc.CategoryId || categoryIds.Contains(pc.CategoryId))
                            && (showHiddenProducts || product.Published) && (showHiddenProducts || !product.Deleted)
                            && (showHiddenProducts || !pav.ProductVariant.AvailableStartDateTimeUtc.HasValue || pav.ProductVariant.AvailableStartDateTimeUtc.Value < requestTimeUtc)
                            && (showHiddenProducts || !pav.ProductVariant.AvailableEndDateTimeUtc.HasValue || pav.ProductVariant.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            select productAttribute).Distinct();
                            // ToList runs the query inside the factory, so the cache stores the
                            // loaded attributes, not a query.
                            return query.ToList();
                        });

            // The result is copied into a new list so changes to the returned list do not alter
            // the cached one.
            return new List<ProductAttribute>(productAttributeList);

        
        }

        /// <summary>
        /// Gets all product variant attribute values by product attribute identifier and category identifier
        /// </summary>
        /// <param name="productAttributeId">Product attribute identifier</param>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="includeProductsInSubcategories">Indicates whether to return attributes of subcategory products.</param>
        /// <returns>Product variant attribute values</returns>
        public virtual IList<ProductVariantAttributeValue> GetAllProductVariantAttributeValuesByProductAttributeIdAndCategoryId(int productAttributeId, int categoryId, bool includeProductsInSubcategories = false, bool showHiddenProducts = false)
        {
            // Either id being zero returns null without touching the cache.
            if (productAttributeId == 0 || categoryId == 0)
                return null;

            // As in the method above, the time is captured before the lookup and used by the
            // factory only on a miss.
            DateTime requestTimeUtc = DateTime.UtcNow;

            // The key has all four arguments, so the same attribute in another category or with
            // other flags gets its own entry.
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.productattributeservicenorveria.getallproductvariantattributevaluesbyproductattributeidandcategoryid-{0}-{1}-{2}-{3}",
                productAttributeId, categoryId, includeProductsInSubcategories, showHiddenProducts);

            var productVariantAttributeValuesList = _cacheManager.Get(key, () =>
            {
                var category = this._categoryServicenorveRia.GetCategoryById(categoryId);

                // Child ids are gathered the same way as for attributes; an empty array limits
                // matching to categoryId.
                int[] categoryIds = category != null && includeProductsInSubcategories ? (
                    from subCategory in _categoryServicenorveRia.GetAllCategoriesByParentCategoryId(categoryId, showHiddenProducts)
                    select subCategory.Id).ToArray<int>() : new int[0];



                // Each value row is reached through its single variant attribute and product. A
                // product placed in both the category and a subcategory matches once per category
                // row; Distinct below removes those repeats. Results are ordered by value name.
                var query = from productVariantAttributeValue in _productVariantAttributeValueRepository.Table
                            join pav in _productVariantAttributeRepository.Table on productVariantAttributeValue.ProductVariantAttributeId equals pav.Id
                            join product in _productRepository.Table on pav.ProductVariant.ProductId equals product.Id
                            orderby productVariantAttributeValue.Name
                            join pc in _productCategoryRepository.Table on product.Id equals pc.ProductId
                            where (productAttributeId == pav.ProductAttributeId)
                                  && (categoryId == pc.CategoryId || categoryIds.Contains(pc.CategoryId)) &&
                                  (showHiddenProducts || product.Published) && (showHiddenProducts || !product.Deleted)
                                  && (showHiddenProducts || !pav.ProductVariant.AvailableStartDateTimeUtc.HasValue || pav.ProductVariant.AvailableStartDateTimeUtc.Value < requestTimeUtc)
                                  && (showHiddenProducts || !pav.ProductVariant.AvailableEndDateTimeUtc.HasValue || pav.ProductVariant.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            select productVariantAttributeValue;

                // The cast gives the cached value the interface type the method returns. OrderBy
                // comes after Distinct because the earlier orderby does not fix the order of the
                // distinct rows, so this last sort sets the order callers see.
                return (IList<ProductVariantAttributeValue>)query.Distinct().OrderBy(v => v.Name).ToList();
            });
            // The cached list is returned as is, without the new copy the other methods make.
            return productVariantAttributeValuesList;
        }


        /// <summary>
        /// Gets all product variant attributes
        /// </summary>
        /// <param name="productid">Product identifier</param>
        /// <returns>Product variant attributes</returns>
        public virtual IList<ProductVariantAttribute> GetAllProductVariantAttributesByProductId(int productId,  bool showHiddenProducts = false)
        {
            // A zero product id returns null and nothing is cached.
            if (productId == 0)
                return null;
            // The key holds the product id and showHiddenProducts, so each flag value has its own
            // entry.
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.productattributeservicenorveria.getallproductvariantattributesbyproductid-{0}-{1}",productId, showHiddenProducts);

            var productVariantAttributeList = _cacheManager.Get(key, () =>
            { 
                // The time is captured on a cache miss, so the availability window reflects when
                // the entry was built.
                DateTime requestTimeUtc = DateTime.UtcNow;

                // Product and variant are reached through navigation properties instead of joins.
                // Every variant attribute of every matching variant of the product is kept,
                // including those with no values.
                var query = from pva in _productVariantAttributeRepository.Table
                    where pva.ProductVariant.ProductId == productId &&
                    (showHiddenProducts || pva.ProductVariant.Product.Published) &&
                    (showHiddenProducts || !pva.ProductVariant.Product.Deleted) &&
                    (showHiddenProducts || !pva.ProductVariant.AvailableStartDateTimeUtc.HasValue || pva.ProductVariant.AvailableStartDateTimeUtc.Value < requestTimeUtc) &&
                    (showHiddenProducts || !pva.ProductVariant.AvailableEndDateTimeUtc.HasValue || pva.ProductVariant.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            select pva;
                // The query is loaded here so the cache holds a list.
                return query.ToList();
            });

            // A new list wraps the cached items so a caller's changes to the list stay local.
            return new List<ProductVariantAttribute>(productVariantAttributeList);
        }

        /// <summary>
        /// Gets product variant attributes which have values
        /// </summary>
        /// <param name="productid">Product identifier</param>
        /// <returns>Product variant attributes</returns>
        public virtual IList<ProductVariantAttribute> GetAllProductVariantAttributesWhichHaveValuesByProductId(int productId, bool showHiddenProducts = false)
        {
            // A zero id returns null, as in the method above.
            if (productId == 0)
                return null;

            // As above, showHiddenProducts is in the key, so each flag value has its own cached
            // entry.
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.productattributeservicenorveria.getallproductvariantattributeswhichhavevaluesbyproductid-{0}-{1}", productId, showHiddenProducts);

            var productVariantAttributeList = _cacheManager.Get(key, () =>
            {
                DateTime requestTimeUtc = DateTime.UtcNow;

                // This uses the same filter as GetAllProductVariantAttributesByProductId, plus the
                // second where, which drops variant attributes with zero
                // ProductVariantAttributeValues.
                var query = from pva in _productVariantAttributeRepository.Table
                            where pva.ProductVariant.ProductId == productId &&
                                  (showHiddenProducts || pva.ProductVariant.Product.Published) &&
                                  (showHiddenProducts || !pva.ProductVariant.Product.Deleted) &&
                                  (showHiddenProducts || !pva.ProductVariant.AvailableStartDateTimeUtc.HasValue || pva.ProductVariant.AvailableStartDateTimeUtc.Value < requestTimeUtc) &&
                                  (showHiddenProducts || !pva.ProductVariant.AvailableEndDateTimeUtc.HasValue || pva.ProductVariant.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            where pva.ProductVariantAttributeValues.Any()
                            select pva;

                return query.ToList();
            });

            return new List<ProductVariantAttribute>(productVariantAttributeList);
        }

        /// <summary>
        /// Gets product variant attributes which have values
        /// </summary>
        /// <param name="productid">Product identifiers</param>
        /// <returns>Product variant attributes</returns>
        public virtual IList<ProductVariantAttribute> GetAllProductVariantAttributesWhichHaveValuesByProductIds(IList<int> productIds, bool showHiddenProducts = false)
        {
            // Null or empty input returns null and nothing is cached.
            if (productIds == null || productIds.Count == 0)
                return null;

            // The key holds the ids in the order given and showHiddenProducts; a different order
            // or flag value gives a separate entry.
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.productattributeservicenorveria.getallproductvariantattributeswhichhavevaluesbyproductids-{0}-{1}", string.Join(",", productIds), showHiddenProducts);

            var productVariantAttributeList = _cacheManager.Get(key, () =>
            {
                // The time is taken on a cache miss, so the dates are checked against when the
                // entry was built.
                DateTime requestTimeUtc = DateTime.UtcNow;
                // The ids are copied to an array that the query's Contains tests each variant's
                // product id against.
                int[] productIdArray = productIds.ToArray();

                // Each variant attribute is returned on its own, so one attribute used by several
                // of the products appears once per variant; nothing here groups or removes such
                // repeats.
                var query = from pva in _productVariantAttributeRepository.Table
                            where productIdArray.Contains(pva.ProductVariant.ProductId) &&
                                  (showHiddenProducts || pva.ProductVariant.Product.Published) &&
                                  (showHiddenProducts || !pva.ProductVariant.Product.Deleted) &&
                                  (showHiddenProducts || !pva.ProductVariant.AvailableStartDateTimeUtc.HasValue || pva.ProductVariant.AvailableStartDateTimeUtc.Value < requestTimeUtc) &&
                                  (showHiddenProducts || !pva.ProductVariant.AvailableEndDateTimeUtc.HasValue || pva.ProductVariant.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            where pva.ProductVariantAttributeValues.Any()
                            select pva;
                            
                return query.ToList();
            });

            // ToList makes a new list from the cached one, so callers can change it without
            // affecting the cache.
            return productVariantAttributeList.ToList();
        }

        #endregion
    }
}
