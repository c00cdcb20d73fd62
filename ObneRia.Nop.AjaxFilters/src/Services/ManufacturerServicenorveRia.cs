/*
 * Finds the manufacturers that have products in a category, or that make any of a given set of
 * products, and caches each result under a key built from the arguments. Both lookups work the
 * same way. They return null for an empty input, build the key, and on a cache miss join
 * manufacturers to products through the product-manufacturer mapping, filter the rows and collapse
 * repeats with Distinct. The category lookup also asks the category service for the category and
 * its child ids, and joins variants and category mappings to apply publish and availability rules.
 * Callers get a fresh list copied from the cached one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Configuration;
using ObneRia.Nop.Services.Catalog;


namespace ObneRia.Nop.AjaxFilters.Services
{
    /// <summary>
    /// Manufacturer service
    /// </summary>
    public class ManufacturerServicenorveRia : IManufacturerServicenorveRia
    {
        #region Constructors

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="productRepository">Product repository</param>
        /// <param name="categoryRepository">Category repository</param>
        /// <param name="productVariantRepository">Product variant repository</param>
        /// <param name="manufacturerRepository">Manufacturer repository</param>
        /// <param name="productCategoryRepository">Product category repository</param>
        /// <param name="productManufacturerRepository">Product Manufacturer repository</param>
        /// <param name="categoryServicenorveRia">Category service 7 spikes</param>
        /// <param name="settingService">Setting service</param>
        /// <param name="cacheManager">Cache manager</param>
        public ManufacturerServicenorveRia(IRepository<Product> productRepository,
            IRepository<Category> categoryRepository,
            IRepository<ProductVariant> productVariantRepository,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<ProductCategory> productCategoryRepository,
            IRepository<ProductManufacturer> productManufacturerRepository,
            ICategoryServicenorveRia categoryServicenorveRia,
            ISettingService settingService,
            ICacheManager cacheManager)
        {
            // Each dependency goes into a readonly field that only the constructor sets, so an
            // instance keeps the same repositories, category service and cache for its lifetime.
            this._productRepository = productRepository;
            this._categoryRepository = categoryRepository;
            this._productVariantRepository = productVariantRepository;
            this._manufacturerRepository = manufacturerRepository;
            this._productCategoryRepository = productCategoryRepository;
            this._productManufacturerRepository = productManufacturerRepository;
            this._categoryServicenorveRia = categoryServicenorveRia;
            this._settingService = settingService;
            this._cacheManager = cacheManager;
        }
        #endregion

        #region Fields

        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<ProductVariant> _productVariantRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly ICategoryServicenorveRia _categoryServicenorveRia;
        private readonly ISettingService _settingService;
        private readonly ICacheManager _cacheManager;
        #endregion

        #region Methods


        /// <summary>
        /// Gets product manufacturers by category identifier
        /// </summary>
        /// <param name="categoryId">Product category identifier</param>
        /// <param name="includeProductsInSubcategories">Indicates whether to return manufacturers of subcategory products.</param>
        /// <returns>Product manufacturers</returns>
        public IList<Manufacturer> GetManufacturersByCategoryId(int categoryId, bool includeProductsInSubcategories = false, bool showHiddenProducts = false)
        {
            // A zero id returns null, not an empty list, and nothing is cached, so callers have to
            // handle null.
            if (categoryId == 0)
                return null;
            // Every argument is part of the key, so each combination is cached on its own; for
            // category 5 with subcategories on and hidden products off, the key ends in
            // "-5-True-False".
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.manufacturerservicenorveria.getmanufacturersbycategoryid-{0}-{1}-{2}",
                categoryId, includeProductsInSubcategories, showHiddenProducts);

            var manufacturerList = this._cacheManager.Get(key, () =>
            {
                // The category is fetched only to decide whether to gather child ids; if it is not
                // found, the query still runs with just categoryId and an empty child list.
                var category = this._categoryServicenorveRia.GetCategoryById(categoryId);

                // The time is taken inside the factory, so the availability window is checked
                // against the moment the entry was built. Later calls that hit the cache reuse
                // that result even if a variant's start or end time has passed since.
                DateTime requestTimeUtc = DateTime.UtcNow;
                // Child ids come from the category service for this parent, with
                // showHiddenProducts passed through; with the flag off or no category found, the
                // array is empty and only direct category matches count.
                int[] categoryIds = category != null && includeProductsInSubcategories ? (
                    from subCategory in _categoryServicenorveRia.GetAllCategoriesByParentCategoryId(categoryId, showHiddenProducts)
                    select subCategory.Id).ToArray<int>() : new int[0];

                // A manufacturer row repeats once per product, variant and category mapping that
                // passes the filter; for example, two products with three variants each give six
                // rows, which Distinct reduces to one. Manufacturer.Deleted is always checked,
                // while the other publish, delete and date checks are skipped when
                // showHiddenProducts is true.
                var query = (from manufacturer in _manufacturerRepository.Table
                            join pm in _productManufacturerRepository.Table on manufacturer.Id equals pm.ManufacturerId
                            join product in _productRepository.Table on pm.ProductId equals product.Id
                            join pv in _productVariantRepository.Table on product.Id equals pv.ProductId
                            join pc in _productCategoryRepository.Table on product.Id equals pc.ProductId
                            where (categoryId == pc.CategoryId || categoryIds.Contains(pc.CategoryId)) &&
                                  !manufacturer.Deleted &&
                                  (showHiddenProducts || product.Published) &&
                                  (showHiddenProducts || manufacturer.Published) &&
                                  (showHiddenProducts || !product.Deleted) &&
                                  (showHiddenProducts || pv.Published) &&
                                  (showHiddenProducts || !pv.Deleted) &&
                                  (showHiddenProducts || !pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < requestTimeUtc) &&
                                  (showHiddenProducts || !pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > requestTimeUtc)
                            select manufacturer).Distinct();

                
                // ToList runs the query here, so the cache holds loaded entities rather than a
                // deferred query.
                return query.ToList();
            });

            // A new list is returned so a caller adding or removing items does not change the
            // cached list; the Manufacturer objects inside are shared with it.
            return new List<Manufacturer>(manufacturerList);
        }

      

        /// <summary>
        /// Gets product manufacturers by product identifiers
        /// </summary>
        /// <param name="productIds">Product identifiers</param>
        /// <returns>Product manufacturers</returns>
        public IList<Manufacturer> GetManufacturersByProductIds(IList<int> productIds)
        {
            // An empty id list returns null without caching.
            if (productIds.Count == 0)
                return null;

            // The ids are joined in the order given, so [3,1] and [1,3] are cached separately even
            // though they give the same manufacturers.
            var key = string.Format("Nop.8587.norveria.ajaxfilters.services.manufacturerservicenorveria.getmanufacturersbyproductids-{0}", string.Join(",", productIds));

            var manufacturerList = this._cacheManager.Get(key, () =>
            {
                // The ids are copied to an array so the Contains test below runs against a plain
                // array inside the query.
                int[] productIdArray = productIds.ToArray();

                // Only deleted products and manufacturers are excluded; publish state, variants
                // and availability dates are not checked. Distinct removes the repeat a
                // manufacturer gets for each of its matching products.
                var query = (from manufacturer in _manufacturerRepository.Table
                            join pm in _productManufacturerRepository.Table on manufacturer.Id equals pm.ManufacturerId
                            join product in _productRepository.Table on pm.ProductId equals product.Id
                            where productIdArray.Contains(product.Id) &&
                                  !product.Deleted && !manufacturer.Deleted
                            select manufacturer).Distinct();
                return query.ToList();
            });

            return new List<Manufacturer>(manufacturerList);
        }

        #endregion
    }
}
