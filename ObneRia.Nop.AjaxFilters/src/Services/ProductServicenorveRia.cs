using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Configuration;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;
using ObneRia.Nop.Services.Helpers;
using IProductService = Nop.Services.Catalog.IProductService;
using ISettingService = Nop.Services.Configuration.ISettingService;
using IPriceCalculationService = Nop.Services.Catalog.IPriceCalculationService;

namespace ObneRia.Nop.AjaxFilters.Services
{
    /// <summary>
    /// Every method builds LINQ over the repository Table, so conditions combine into one deferred
    /// query until something such as ToList runs it.
    /// </summary>
    public class ProductServicenorveRia : IProductServicenorveRia
    {
        private IProductAttributeServicenorveRia _productAttributeServicenorveRia;
        private ISpecificationAttributeServicenorveRia _specificationAttributeServicenorveRia;
        private IManufacturerServicenorveRia _manufacturerServicenorveRia;
        private IProductService _productService;
        private ICategoryServicenorveRia _categoryServicenorveRia;
        private IDiscountServicenorveRia _discountServicenorveRia;
        private IPriceCalculationService _priceCalculationService;
        private ISettingService _settingService;
        /// <summary>
        /// Root of every query in this class; each method starts from its Table and adds its own
        /// deleted, published and availability checks.
        /// </summary>
        private IRepository<Product> _productRepository;
        private IRepository<Category> _categoryRepository;
        private IRepository<ProductCategory> _productCategoryRepository;
        private IRepository<ProductVariant> _productVariantRepository;
        private IRepository<RelatedProduct> _relatedProductRepository;
        /// <summary>
        /// Keeps state between calls: the filter DTOs given to SetFilterModelDTOs shape both the
        /// filtering and the later available-option lookups.
        /// </summary>
        private IFiltersAvailabilityHelper _filtersAvailabilityHelper;
        /// <summary>
        /// Caches results under string keys that include every argument, so different arguments
        /// never share an entry; nothing in this class removes entries.
        /// </summary>
        private ICacheManager _cacheManager;

        /// <summary>
        /// Stores each dependency as given. The discount and price calculation services go into the
        /// public settable properties rather than private fields.
        /// </summary>
        public ProductServicenorveRia(IProductAttributeServicenorveRia productAttributeServicenorveRia,
			ISpecificationAttributeServicenorveRia specificationAttributeServicenorveRia,
			IManufacturerServicenorveRia manufacturerServicenorveRia,
			IProductService productService,
			ICategoryServicenorveRia categoryServicenorveRia,
            IDiscountServicenorveRia discountServicenorveRia,
			IPriceCalculationService priceCalculationService,
			ISettingService settingService,
			ICacheManager cacheManager,
			IRepository<Product> productRepository,
			IRepository<Category> categoryRepository,
			IRepository<ProductCategory> productCategoryRepository,
			IRepository<ProductVariant> productVariantRepository,
			IRepository<RelatedProduct> relatedProductRepository,
			IFiltersAvailabilityHelper filtersAvailabilityHelper) 
        {
            this._productAttributeServicenorveRia = productAttributeServicenorveRia;
            this._specificationAttributeServicenorveRia = specificationAttributeServicenorveRia;
            this._manufacturerServicenorveRia = manufacturerServicenorveRia;
            this._productService = productService;
            this._categoryServicenorveRia = categoryServicenorveRia;
            this.DiscountServicenorveRia = discountServicenorveRia;
            this.PriceCalculationService = priceCalculationService;
            this._settingService = settingService;
            this._cacheManager = cacheManager;
            this._productRepository = productRepository;
            this._categoryRepository = categoryRepository;
            this._productCategoryRepository = productCategoryRepository;
            this._productVariantRepository = productVariantRepository;
            this._relatedProductRepository = relatedProductRepository;
            this._filtersAvailabilityHelper = filtersAvailabilityHelper;
        }

        /// <summary>
        /// Discount service
        /// </summary>
        public IDiscountServicenorveRia DiscountServicenorveRia
        {
            get;
            set;
        }

        /// <summary>
        /// Price calculation service
        /// </summary>
        public IPriceCalculationService PriceCalculationService
        {
            get;
            set;
        }

        /// <summary>
        /// Search products
        /// </summary>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="manufacturerId">Manufacturer identifier</param>
        /// <param name="featuredProducts">A value indicating whether loaded products are marked as featured (relates only to categories). true to load featured products only, false to load not featured products only, null to load all products</param>
        /// <param name="priceMin">Minimum price; null to load all products</param>
        /// <param name="priceMax">Maximum price; null to load all products</param>
        /// <param name="productTagId">Product tag identifier</param>
        /// <param name="keywords">Keywords</param>
        /// <param name="searchDescriptions">A value indicating whether to search by a specified "keyword" in product descriptions</param>
        /// <param name="languageId">Language identifier (search for text searching)</param>
        /// <param name="specifiationFilterModelDTO"></param>
        /// <param name="attributeFilterModelDTO"></param>
        /// <param name="manufacturerFilterModelDTO"></param>
        /// <param name="orderBy">Order by</param>       
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="includeProductsFromSubcategories">A value indicating whether to include products from subcategories (used only with <paramref name="categoryId"/>)</param>
        /// <param name="includeDiscounts">A value indicating whether to include discounted products (used only with <paramref name="priceMin"/> and <paramref name="priceMax"/>)</param>
        /// <param name="showHidden">A value indicating whether to show hidden records</param>
        /// <returns>Products</returns>
        public virtual ProductsResultDataDTO SearchProducts(int categoryId,
            int manufacturerId, bool? featuredProducts,
			decimal? priceMin, decimal? priceMax, int productTagId,
			string keywords, bool searchDescriptions, int languageId,
            SpecificationFilterModelDTO specifiationFilterModelDTO,
            AttributeFilterModelDTO attributeFilterModelDTO,
            ManufacturerFilterModelDTO manufacturerFilterModelDTO,
            ProductSortingEnum orderBy, int pageIndex, int pageSize,  
            bool includeProductsFromSubcategories = false, bool includeDiscounts = false, bool showHidden = false)
        {
            // Deleted products are excluded in every case; showHidden only controls whether
            // unpublished products are included.
            var productsQuery = _productRepository.Table.Where(p => !p.Deleted);

            if (!showHidden)
            {
                productsQuery = productsQuery.Where(p => p.Published);
            }
            // Null, empty or whitespace keywords skip text search. The variant join uses
            // DefaultIfEmpty, so a product with no variants can still match on its own name. A
            // product yields one row per variant that matches, and the grouping in
            // GetOrderdResultsBySortingType later reduces these to one product. With
            // searchDescriptions false, only product and variant names are searched.
            if (!String.IsNullOrWhiteSpace(keywords))
            {
                productsQuery = from p in productsQuery
                                from pv in p.ProductVariants.DefaultIfEmpty()
                                where (p.Name.Contains(keywords)) ||
                                (searchDescriptions && p.ShortDescription.Contains(keywords)) ||
                                (searchDescriptions && p.FullDescription.Contains(keywords)) ||
                                (pv.Name.Contains(keywords)) ||
                                (searchDescriptions && pv.Description.Contains(keywords))
                                select p;
            }           

            // The hidden-categories setting is read on every call with a category, and it decides
            // which categories the category service returns for the subcategory list.
            if (categoryId > 0)
            {
                bool showHiddenCategory = _settingService.GetSettingByKey<bool>("catalogsettings.showhidden.categories", false);
                var comparedCategories = _categoryServicenorveRia.GetCategoriesByParentCategoryId(categoryId, showHiddenCategory, false);
                // The IDs are copied into an array so the Contains test inside the query below can
                // run against a plain list of values.
                int[] comparedCategoryIds = comparedCategories.Select(c => c.Id).ToArray();

                // Produces one row per qualifying category mapping. featuredProducts is tested
                // against the IsFeaturedProduct of that mapping. Example: with featuredProducts
                // true and includeProductsFromSubcategories true, a product that is not featured
                // in category 5 but is featured in child category 7 still passes through its
                // category 7 mapping.
                productsQuery = from p in productsQuery
                                from pc in p.ProductCategories
                                where (pc.CategoryId == categoryId || (includeProductsFromSubcategories && comparedCategoryIds.Contains(pc.CategoryId))) &&
                                (!featuredProducts.HasValue || featuredProducts.Value == pc.IsFeaturedProduct)
                                select p;
            }

            if (productTagId > 0)
            {
                // One row per matching tag; a tag ID of zero or less means no tag filter.
                productsQuery = from p in productsQuery
                                from pt in p.ProductTags
                                where pt.Id == productTagId
                                select p;
            }

            // Price filtering returns an already loaded list. From here on the query is LINQ to
            // Objects over those entities, so the helper's filtering and the sorting run in memory
            // rather than in the database.
            if (priceMin.HasValue || priceMax.HasValue)
            {
                var productPriceFilteringResult = FilterForPriceRangeFactory(productsQuery, categoryId, manufacturerId, priceMin, priceMax,
                                                 orderBy, includeDiscounts, showHidden);
                productsQuery = productPriceFilteringResult.AsQueryable();
            }

            // Order matters: the DTOs must be set before filtering, because the helper filters
            // with them and also records what the later Get...ForFilteredProducts calls report.
            this._filtersAvailabilityHelper.SetFilterModelDTOs(specifiationFilterModelDTO, attributeFilterModelDTO, manufacturerFilterModelDTO);
            productsQuery = this._filtersAvailabilityHelper.FilterProductsAndDetermineAvailableFiltersForLaterRetrieval(productsQuery, featuredProducts);

            // Deduplicates and sorts before loading. The whole unpaged result is loaded because
            // the available filter options must reflect every match, not only the requested page.
            productsQuery = GetOrderdResultsBySortingType(productsQuery, categoryId, manufacturerId, orderBy);
            var nonPagedProducts = productsQuery.ToList();

            // Specification options and variant attributes are derived from the loaded product
            // list itself.
            IList<int> availableSpecificationAttributeOptionsIds = this._filtersAvailabilityHelper
                                        .GetAvailableSpecificationAttributeOptionsIdsForFilteredProducts(nonPagedProducts);
            IList<int> availableProductVariantAttributeIds = this._filtersAvailabilityHelper
                                        .GetAvailableProductVariantAttributeIdsForFilteredProducts(nonPagedProducts);
            // Takes no product list, so its answer comes from the helper itself after the
            // filtering call above.
            IList<int> availableManufacturerIds = this._filtersAvailabilityHelper.GetAvailableManufacturerIdsForFilteredProducts();

            // Paging happens over the in-memory list, so the full match set is always retrieved
            // whatever pageSize is.
            var products = new PagedList<Product>(nonPagedProducts.AsQueryable(), pageIndex, pageSize);

            var productReuslts = new ProductsResultDataDTO();
            productReuslts.ProductsPagedList = products;
            productReuslts.SpecificationOptionIds = availableSpecificationAttributeOptionsIds;
            // The available product variant attribute IDs are stored in the DTO's
            // ProductVariantIds property.
            productReuslts.ProductVariantIds = availableProductVariantAttributeIds;
            productReuslts.ManufacturerIds = availableManufacturerIds;

            return productReuslts;
        }

		/// <summary>
		/// Chooses one of two price strategies and returns loaded products. The result may still
		/// contain the same product more than once, one entry per qualifying variant row, and the
		/// sorting step removes these duplicates later.
		/// </summary>
		private IList<Product> FilterForPriceRangeFactory(IQueryable<Product> prevBuiltQuery, int categoryId,
            int manufactureId, decimal? priceMin, decimal? priceMax,
            ProductSortingEnum orderBy, bool includeDiscounts, bool showHidden)
        {
            var result = new List<Product>();
            // Taken once, so every special-price and availability window in the query is judged
            // against the same instant.
            var utcNow = DateTime.UtcNow;

            // With discounts, the query applies only the minimum bound and the visibility rules.
            // The maximum bound and the final decision come from
            // GetProductDetailsAccordingToPrice, which includes tier prices looked up through a
            // service call for each variant.
            if (includeDiscounts)
            {
                // Effective price rule: a special price counts only if it is set and its window is
                // open (a start before now and an end after now, with a missing bound treated as
                // open). Otherwise the regular Price counts. Example with priceMin 40: Price 50
                // with an active special of 30 fails both branches, but the same variant with an
                // expired special passes on 50.
                prevBuiltQuery = from p in prevBuiltQuery
                                 from pv in p.ProductVariants.DefaultIfEmpty()
                                 where (showHidden || !pv.Deleted) &&
                                       (showHidden || pv.Published) &&
                                       (!priceMin.HasValue ||
                                            (
                                                pv.SpecialPrice.HasValue &&
                                                (!pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow) &&
                                                (pv.SpecialPrice >= (decimal?)priceMin.Value)
                                            ) ||
                                            (
                                                (!pv.SpecialPrice.HasValue ||
                                                    (pv.SpecialPriceStartDateTimeUtc.HasValue && pv.SpecialPriceStartDateTimeUtc.Value > utcNow) ||
                                                    (pv.SpecialPriceEndDateTimeUtc.HasValue && pv.SpecialPriceEndDateTimeUtc.Value < utcNow)) &&
                                                (pv.Price >= priceMin.Value)
                                            )
                                       ) &&
                                       (showHidden || !pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                       (showHidden || !pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                 select p;

                // Runs the pre-filter query. There is one entry per passing variant, so a product
                // with two passing variants is checked and added twice below.
                var productsResults = prevBuiltQuery.ToList();

                // Fills result through the resultHolder argument, so the return value is not
                // needed here.
                GetProductDetailsAccordingToPrice(productsResults, priceMin, priceMax, result, utcNow);
            }
            else
            {
                // Without discounts, both bounds are checked in the database against the effective
                // price alone, and tier prices play no part. Example with the range 20 to 40:
                // Price 50 with an active special of 30 passes on 30, but once that special
                // expires it fails because 50 > 40.
                prevBuiltQuery = from p in prevBuiltQuery
                                 from pv in p.ProductVariants.DefaultIfEmpty()
                                 where (showHidden || !pv.Deleted) &&
                                       (showHidden || pv.Published) &&
                                       (!priceMin.HasValue ||
                                            (
                                                pv.SpecialPrice.HasValue &&
                                                (!pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow) &&
                                                (pv.SpecialPrice >= (decimal?)priceMin.Value)
                                            ) ||
                                            (
                                                (!pv.SpecialPrice.HasValue ||
                                                    (pv.SpecialPriceStartDateTimeUtc.HasValue && pv.SpecialPriceStartDateTimeUtc.Value > utcNow) ||
                                                    (pv.SpecialPriceEndDateTimeUtc.HasValue && pv.SpecialPriceEndDateTimeUtc.Value < utcNow)) &&
                                                (pv.Price >= priceMin.Value)
                                            )
                                       ) &&
                                       (!priceMax.HasValue ||
                                            (
                                                pv.SpecialPrice.HasValue &&
                                                (!pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow) &&
                                                (pv.SpecialPrice <= (decimal?)priceMax.Value)
                                            ) ||
                                            (
                                                (!pv.SpecialPrice.HasValue ||
                                                    (pv.SpecialPriceStartDateTimeUtc.HasValue && pv.SpecialPriceStartDateTimeUtc.Value > utcNow) ||
                                                    (pv.SpecialPriceEndDateTimeUtc.HasValue && pv.SpecialPriceEndDateTimeUtc.Value < utcNow)) &&
                                                (pv.Price <= priceMax.Value)
                                            )
                                       ) &&
                                       (showHidden || !pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                       (showHidden || !pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                 select p;

                // Replaces the empty list with the query result, one entry per qualifying variant
                // row.
                result = prevBuiltQuery.ToList();
            }

            return result;
        }

        /// <summary>
        /// Works in memory, product by product. Variants must be published, not deleted and inside
        /// their availability window regardless of showHidden. Among the variants that pass the
        /// bound pre-checks, the highest applicable price decides whether the product is kept.
        /// </summary>
        private IList<Product> GetProductDetailsAccordingToPrice(List<Product> productsResults, decimal? priceMin, decimal? priceMax, List<Product> resultHolder, DateTime utcNow)
        {
            foreach (var product in productsResults)
            {
                // When neither bound is set, no product is added, so the holder stays as the
                // caller passed it.
                if (priceMin.HasValue || priceMax.HasValue)
                {
                    // Each bound is pre-checked against the regular Price or the special price
                    // with their window conditions. The surviving variants are projected to their
                    // applicable price and ordered highest first, and FirstOrDefault gives null
                    // when none survive.
                    var price = (from pv in product.ProductVariants
                                 where (!pv.Deleted) &&
                                       (pv.Published) &&
                                       (!priceMin.HasValue ||
                                            (
                                                (!pv.SpecialPrice.HasValue || !pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.SpecialPrice.HasValue || !pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow) &&
                                                (pv.Price >= priceMin.Value) &&
                                                (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                            ) ||
                                            (

                                                (pv.SpecialPrice.HasValue && pv.SpecialPriceStartDateTimeUtc.HasValue && pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (pv.SpecialPrice.HasValue && (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow)) &&
                                                (pv.SpecialPrice >= (decimal?)priceMin.Value) &&
                                                (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                            ) ||
                                            (
                                                (pv.SpecialPrice.HasValue && pv.SpecialPriceStartDateTimeUtc.HasValue && pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                                (pv.SpecialPrice.HasValue && (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow)) &&
                                                (pv.Price >= priceMin.Value) &&
                                                (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                                (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                            )
                                        )   &&
                                   (
                                        (!priceMax.HasValue ||
                                            (
                                            (!pv.SpecialPrice.HasValue || !pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                            (!pv.SpecialPrice.HasValue || !pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow) &&
                                            (pv.Price <= priceMax.Value) &&
                                            (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                            (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                            ) ||
                                            (
                                            (pv.SpecialPrice.HasValue && (!pv.SpecialPriceStartDateTimeUtc.HasValue || pv.SpecialPriceStartDateTimeUtc.Value < utcNow)) &&
                                            (pv.SpecialPrice.HasValue && (!pv.SpecialPriceEndDateTimeUtc.HasValue || pv.SpecialPriceEndDateTimeUtc.Value > utcNow)) &&
                                            (pv.SpecialPrice <= priceMax.Value) &&
                                            (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                            (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                            )
                                        ))
                                 select new
                                 {
                                     // Applicable price: the price of the first tier with Quantity
                                     // 1 if one exists, otherwise the active special price,
                                     // otherwise the regular Price. Example: Price 50, active
                                     // special 30 and a quantity-1 tier of 25 gives 25. With no
                                     // tier it gives 30, and with an expired special it gives 50.
                                     // The tier prices are fetched twice per variant, once to test
                                     // for existence and once for the value.
                                     AppicationPrice =
                                         (from tp in this._productAttributeServicenorveRia.GetTierPricesByProductVariant(pv.Id)
                                          where tp.Quantity == 1
                                          select tp).FirstOrDefault() != null
                                             ? (from tp in this._productAttributeServicenorveRia.GetTierPricesByProductVariant(pv.Id)
                                                where tp.Quantity == 1
                                                select tp.Price).FirstOrDefault()
                                             : (pv.SpecialPrice.HasValue
                                                && (!pv.SpecialPriceStartDateTimeUtc.HasValue
                                                    || pv.SpecialPriceStartDateTimeUtc.Value < utcNow)
                                                && (!pv.SpecialPriceEndDateTimeUtc.HasValue ||
                                                    pv.SpecialPriceEndDateTimeUtc.Value > utcNow))
                                                   ? pv.SpecialPrice.Value
                                                   : pv.Price,

                                 }).OrderByDescending(m => m.AppicationPrice).FirstOrDefault();

                    // Both bounds are inclusive. Example with the range 20 to 40: a highest
                    // applicable price of exactly 40 keeps the product, 40.01 drops it, and a null
                    // result (no surviving variant) drops it as well.
                    if (price != null && (!priceMin.HasValue || (priceMin.HasValue && price.AppicationPrice >= priceMin.Value)) && (!priceMax.HasValue || (priceMax.HasValue && price.AppicationPrice <= priceMax.Value)))
                        resultHolder.Add(product);
                }
            }
            // Returns the same list it was given, with the matching products appended.
            return resultHolder;
        }

        /// <summary>
        /// First groups by Id so that each product appears once, whatever joins multiplied it. Each
        /// later OrderBy replaces the Id ordering. When this runs in memory, LINQ to Objects
        /// sorting is stable, so ties keep ascending Id order.
        /// </summary>
        private IQueryable<Product> GetOrderdResultsBySortingType(IQueryable<Product> prevBuiltQuery, int categoryId, int manufactureId, ProductSortingEnum orderBy)
        {
            prevBuiltQuery = from p in prevBuiltQuery
                             group p by p.Id
                                 into g
                                 orderby g.Key
                                 select g.FirstOrDefault();

            // Position within a category sorts by the DisplayOrder of the product's first category
            // mapping in its collection. It does not look up the mapping for categoryId.
            if (orderBy == ProductSortingEnum.Position && categoryId > 0)
            {
                //category position
                prevBuiltQuery = prevBuiltQuery.OrderBy(pc => pc.ProductCategories.FirstOrDefault().DisplayOrder);
            }
            else if (orderBy == ProductSortingEnum.Position && manufactureId > 0)
            {
                //manufacturer position
                prevBuiltQuery = prevBuiltQuery.OrderBy(p => p.ProductManufacturers.Where(pm => pm.ManufacturerId == manufactureId).Select(pm => (int?)pm.DisplayOrder).FirstOrDefault());
            }
            else if (orderBy == ProductSortingEnum.Position)
            {
                //name order
                prevBuiltQuery = prevBuiltQuery.OrderBy(p => p.Name);
            }
            else if (orderBy == ProductSortingEnum.NameAsc)
            {
                //Name: A to Z
                prevBuiltQuery = prevBuiltQuery.OrderBy(p => p.Name);
            }
            else if (orderBy == ProductSortingEnum.NameDesc)
            {
                //Name: Z to A
                prevBuiltQuery = prevBuiltQuery.OrderByDescending(p => p.Name);
            }
            else if (orderBy == ProductSortingEnum.PriceAsc)
            {
                //Price: Low to High
                prevBuiltQuery = prevBuiltQuery.OrderBy(p => p.ProductVariants.FirstOrDefault().Price);
            }
            else if (orderBy == ProductSortingEnum.PriceDesc)
            {
                //Price: High to Low
                prevBuiltQuery = prevBuiltQuery.OrderByDescending(p => p.ProductVariants.FirstOrDefault().Price);
            }
            else if (orderBy == ProductSortingEnum.CreatedOn)
            {
                //creation date
                prevBuiltQuery = prevBuiltQuery.OrderByDescending(p => p.CreatedOnUtc);
            }
            else
            {
                // Any other sorting value also sorts by name.
                prevBuiltQuery = prevBuiltQuery.OrderBy(p => p.Name);
            }

            return prevBuiltQuery;
        }

        /// <summary>
        /// Gets the price range.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="includeProductsInSubcategories">if set to <c>true</c> include products from subcategories.</param>
        /// <param name="showHidden">The show hidden.</param>
        /// <returns></returns>
        public virtual Tuple<decimal, decimal> GetMinAndMaxProductPriceForCategory(int categoryId, bool includeProductsInSubcategories = false, bool showHidden = false)
        {
            // All three arguments are part of the key. utcNow and the hidden-categories setting
            // are read inside the factory, so a cached result reflects the special-price windows
            // and the setting as they were when it was filled.
            string cacheKey = String.Format("minmaxpricesproductresult-by-category.{0}.{1}.{2}", categoryId, includeProductsInSubcategories, showHidden);

            return this._cacheManager.Get(cacheKey, () =>
            {
                bool showHiddenCategoryCached = this._settingService.GetSettingByKey<bool>("catalogsettings.showhidden.categories", false);
                // Child categories are always fetched, even when includeProductsInSubcategories is
                // false and the array is ignored by the query.
                int[] categoryIds = this._categoryServicenorveRia.GetCategoriesByParentCategoryId(categoryId, showHiddenCategoryCached, false).Select(c => c.Id).ToArray();
                DateTime utcNow = DateTime.UtcNow;


                // Yields one variant row per variant and category mapping pair. A duplicate row
                // cannot change an extreme value. The selector passed to MaxMinPricesByPredicates
                // uses the active special price when its window is open and the regular Price
                // otherwise.
                return (from p in _productRepository.Table

                        from pv in p.ProductVariants
                        from pc in p.ProductCategories
                        where (!p.Deleted) &&
                              (showHidden || p.Published) &&
                              (showHidden || pv.Published) &&
                              (showHidden || !pv.Deleted) &&
                              //category
                              (pc.CategoryId == categoryId || (includeProductsInSubcategories && categoryIds.Contains(pc.CategoryId))) &&
                              //prewent future products "Available Start Date"
                              (showHidden || !pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                              (showHidden || !pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                        select pv).MaxMinPricesByPredicates(
                            input => input.SpecialPrice.HasValue &&
                                        (!input.SpecialPriceStartDateTimeUtc.HasValue || input.SpecialPriceStartDateTimeUtc.Value < utcNow) &&
                                        (!input.SpecialPriceEndDateTimeUtc.HasValue || input.SpecialPriceEndDateTimeUtc.Value > utcNow) ?
                                            input.SpecialPrice.Value : input.Price);
            });

        }

        /// <summary>
        /// Gets the minimum and maximum priced product variant for specified category and closest to the given price range. This allows easy filtering of
        /// the best product variant for which span the given price range
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="includeProductsInSubcategories">if set to <c>True</c> take the result from subcategories.</param>
        /// <param name="showHidden">if set to <c>True</c> include the hidden products in the search.</param>
        /// <returns>The Tuple of MinPriceProductVariant and MaxPriceProductVariant.</returns>
        public virtual Tuple<ProductVariant, ProductVariant> GetMinAndMaxPricedProductVariantsForCategory(int categoryId, bool includeProductsInSubcategories = false, bool showHidden = false)
        {
            // The key prefix differs from the price-only method, so the two caches never collide
            // even for the same arguments.
            string cacheKey = String.Format("minmaxpricesproductvariantscresult-by-category.{0}.{1}.{2}", categoryId, includeProductsInSubcategories, showHidden);

            return this._cacheManager.Get(cacheKey, () =>
            {
                bool showHiddenCategoryCached = this._settingService.GetSettingByKey<bool>("catalogsettings.showhidden.categories", false);
                int[] categoryIds = this._categoryServicenorveRia.GetCategoriesByParentCategoryId(categoryId, showHiddenCategoryCached, false).Select(c => c.Id).ToArray();
                DateTime utcNow = DateTime.UtcNow;

                // Uses the same visibility and category rules as
                // GetMinAndMaxProductPriceForCategory, but keeps whole variants so callers can
                // inspect the cheapest and dearest one.
                var productVariantsQuery = from p in _productRepository.Table

                                           from pv in p.ProductVariants
                                           from pc in p.ProductCategories
                                           where (!p.Deleted) &&
                                                 (showHidden || p.Published) &&
                                                 (showHidden || pv.Published) &&
                                                 (showHidden || !pv.Deleted) &&
                                                 //category
                                                 (pc.CategoryId == categoryId || (includeProductsInSubcategories && categoryIds.Contains(pc.CategoryId))) &&
                                                 //prewent future products "Available Start Date"
                                                 (showHidden || !pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                                 (showHidden || !pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                                           select pv;

                // DefaultIfEmpty turns an empty result into a single null, so Aggregate without a
                // seed returns null instead of throwing. Ties keep the earlier variant. Example:
                // effective prices 30, 20, 20 give the first 20, because 30 vs 20 picks the second
                // element and 20 vs 20 compares as 0.
                ProductVariant minPriceProductVariant = productVariantsQuery.ToList().DefaultIfEmpty().Aggregate((p, pv) =>
                {
                    if (CompareForMinMaxPriceBetweenProductVariants(p, pv) <= 0)
                    {
                        return p;
                    }
                    else
                    {
                        return pv;
                    };
                });

                // Calling ToList again runs the query a second time. For the maximum, ties again
                // keep the earlier variant, because a comparison of 0 returns the accumulator.
                ProductVariant maxPriceProductVariant = productVariantsQuery.ToList().DefaultIfEmpty().Aggregate((p, pv) =>
                {
                    if (CompareForMinMaxPriceBetweenProductVariants(p, pv) >= 0)
                    {
                        return p;
                    }
                    else
                    {
                        return pv;
                    };
                });

                // When no variant matches, both items are null, and that pair is what gets cached.
                return new Tuple<ProductVariant, ProductVariant>(minPriceProductVariant, maxPriceProductVariant);
            });
        }

        /// <summary>
        /// Orders two variants by effective price: the special price when it is set and its window
        /// is open, otherwise Price. null ranks below any variant and two nulls are equal. Example:
        /// m with Price 50 and an active special of 30 against p with Price 40 and no special gives
        /// 30 &lt; 40, so -1. Each call reads its own UtcNow.
        /// </summary>
        private int CompareForMinMaxPriceBetweenProductVariants(ProductVariant m, ProductVariant p)
        {
            if (m == null && p == null)
            {
                return 0;
            }

            if (m == null)
            {
                return -1;
            }

            if (p == null)
            {
                return 1;
            }

            var utcNow = DateTime.UtcNow;

            decimal mProductPrice = m.Price;
            decimal pProductPrice = p.Price;

            if (m.SpecialPrice != null && (!m.SpecialPriceStartDateTimeUtc.HasValue || m.SpecialPriceStartDateTimeUtc < utcNow) && (!m.SpecialPriceEndDateTimeUtc.HasValue || m.SpecialPriceEndDateTimeUtc > utcNow))
            {
                mProductPrice = m.SpecialPrice.Value;
            }

            if (p.SpecialPrice != null && (!p.SpecialPriceStartDateTimeUtc.HasValue || p.SpecialPriceStartDateTimeUtc < utcNow) && (!p.SpecialPriceEndDateTimeUtc.HasValue || p.SpecialPriceEndDateTimeUtc > utcNow))
            {
                pProductPrice = p.SpecialPrice.Value;
            }

            if (mProductPrice == pProductPrice)
            {
                return 0;
            }

            if (mProductPrice < pProductPrice)
            {
                return -1;
            }

            return 1;
            
        }

        /// <summary>
        /// Gets all products in the specified categories
        /// </summary>
        /// <returns>Products</returns>
        public IPagedList<Product> GetAllProductsInCategories(List<int> categoriesIds, ProductSortingEnum orderBy, int pageIndex, int pageSize)
        {
            // Only published, non-deleted products; this method has no showHidden option.
            var query = this._productRepository.Table;
            query = query.Where(p => !p.Deleted);
            query = query.Where(p => p.Published);

            // A null or empty list means no category restriction, so every published product is
            // eligible.
            if (categoriesIds != null && categoriesIds.Count > 0)
            {
                // One row per mapping into the listed categories, so a product in two listed
                // categories appears twice until the grouping below.
                query = (from p in query
                         from pc in p.ProductCategories
                             .Where(pc => categoriesIds.Contains(pc.CategoryId))
                         select p);
            }

            // Deduplicates here, and GetOrderdResultsBySortingType groups by Id again, which
            // leaves the result unchanged.
            query = from p in query
                    group p by p.Id
                        into g
                        orderby g.Key
                        select g.FirstOrDefault();
            // Only the first listed category is passed, which turns on the category-position
            // ordering. With no categories the value stays 0, so Position sorting falls back to
            // name.
            var firstProductInSearchedCategoryId = 0;
            if (categoriesIds != null && categoriesIds.Count > 0)
            {
                firstProductInSearchedCategoryId = categoriesIds[0];
            }
            query = GetOrderdResultsBySortingType(query, firstProductInSearchedCategoryId, 0, orderBy);

            // The query is passed to PagedList without ToList here.
            return new PagedList<Product>(query, pageIndex, pageSize);
        }

        /// <summary>
        /// Gets the first taxable product variant in category.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <returns></returns>
        public ProductVariant GetFirstTaxableProductVariantInCategory(int categoryId)
        {
            // Cached per category ID only. Every call for a category returns what was found when
            // its entry was filled.
            string cacheKey = String.Format("firsttaxableproductvariantincategory.{0}", categoryId);

            return this._cacheManager.Get(cacheKey, () =>
            {
                var utcNow = DateTime.UtcNow;

                // Only direct mappings to categoryId are searched, not subcategories. The query
                // has no ordering, so which qualifying variant is first depends on the order the
                // database returns.
                return (from p in this._productRepository.Table
                        from pv in p.ProductVariants
                        from pc in p.ProductCategories
                        where (!p.Deleted) &&
                              (p.Published) &&
                              (pv.Published) &&
                              (!pv.Deleted) &&
                              //category
                              (pc.CategoryId == categoryId) &&
                              //is taxable?
                              (!pv.IsTaxExempt) &&
                              //prewent future products "Available Start Date"
                              (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                              (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow)
                        select pv).FirstOrDefault();
            });
        }

        /// <summary>
        /// Gets the first N products in category.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="numberOfProducts">The number of products.</param>
        /// <returns></returns>
        public IList<Product> GetFirstNProductsInCategory(int categoryId, int numberOfProducts)
        {
            // The hyphen separates the two numbers, so category 1 with limit 23 and category 12
            // with limit 3 get different keys.
            string cacheKey = string.Format("firstproductsincategorywithlimit.{0}-{1}", categoryId,
                                            numberOfProducts);

            return this._cacheManager.Get(cacheKey, () =>
                {
                    var utcNow = DateTime.UtcNow;

                    // A product qualifies if any of its variants is inside its availability
                    // window; variant published and deleted flags are not checked here. Take has
                    // no preceding ordering, and ToList runs inside the factory so a loaded list
                    // is cached rather than a query. A limit of 0 gives an empty list.
                    return (from p in this._productRepository.Table
                            from pc in p.ProductCategories
                            where (!p.Deleted) &&
                                    (p.Published) &&
                                    (pc.CategoryId == categoryId) &&
                                    p.ProductVariants.Any(pv => (!pv.AvailableStartDateTimeUtc.HasValue || pv.AvailableStartDateTimeUtc.Value < utcNow) &&
                                                                (!pv.AvailableEndDateTimeUtc.HasValue || pv.AvailableEndDateTimeUtc.Value > utcNow))
                            select p
                           ).Take(numberOfProducts).ToList();
                } );
        }
    }
}
