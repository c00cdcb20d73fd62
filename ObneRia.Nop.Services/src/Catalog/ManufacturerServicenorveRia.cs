/*
 * Builds and caches manufacturer lists for three lookups: by category, by vendor and by a set of
 * product ids. Each public method hands off to a private worker that returns null for an empty
 * argument. Otherwise it builds a cache key from the arguments, the current customer's role ids
 * and the current store id, then runs its query factory only on a cache miss. Each factory first
 * narrows products, passing them through the ACL and store helpers. It then keeps the published,
 * undeleted manufacturers linked to those products, passes them through the same helpers, and
 * sorts the result.
 */
using ObneRia.Nop.Services.Helpers;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Services.Catalog
{
    /// <summary>
    /// Lists the published, undeleted manufacturers that have at least one visible product in a
    /// category, from a vendor or among given products, and caches each list under a key built from
    /// its arguments, the customer's roles and the store.
    /// </summary>
    public class ManufacturerServicenorveRia : IManufacturerServicenorveRia
    {
        #region Fields

        private readonly IAclHelper _aclHelper;
        private readonly IStoreHelper _storeHelper;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly ICustomerService _customerService;

        #endregion

        #region Constants
        #region Cache Keys

        /// <summary>
        /// Placeholders in order are category id, subcategory flag, show-hidden flag, joined role
        /// ids and store id; each read of the property builds a new CacheKey.
        /// </summary>
        private static CacheKey MANUFACTURERS_BY_CATEGORYID_KEY
        {
            get
            {
                return new CacheKey("Nop.manufacturers.categoryid-{0}.includeproductsinsubcategories-{1}.showhidden-{2}.roles-{3}.store-{4}");
            }
        }

        /// <summary>
        /// Placeholders in order are vendor id, show-hidden flag, joined role ids and store id.
        /// </summary>
        private static CacheKey MANUFACTURERS_BY_VENDORID_KEY
        {
            get
            {
                return new CacheKey("Nop.manufacturers.vendorid-{0}.showhidden-{1}.roles-{2}.store-{3}");
            }
        }

        /// <summary>
        /// Placeholders in order are the joined product ids, joined role ids and store id; there is
        /// no show-hidden slot because that lookup has no such flag.
        /// </summary>
        private static CacheKey MANUFACTURERS_BY_PRODUCTIDS_KEY
        {
            get
            {
                return new CacheKey("Nop.manufacturers.productids-{0}.roles-{1}.store-{2}");
            }
        }

        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Repositories and services are set once by the constructor and only read afterwards.
        /// </summary>
        private IRepository<Product> ProductRepository { get; set; }
        private IRepository<Category> CategoryRepository { get; set; }
        private IRepository<Manufacturer> ManufacturerRepository { get; set; }
        private IRepository<ProductCategory> ProductCategoryRepository { get; set; }
        private IRepository<Vendor> VendorRepository { get; set; }
        private IRepository<ProductManufacturer> ProductManufacturerRepository { get; set; }

        private ICategoryServicenorveRia CategoryServicenorveRia { get; set; }
        private ISettingService SettingService { get; set; }
        private IStaticCacheManager CacheManager { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the catalog setting and falls back to false when it is not stored, so featured
        /// category mappings are left out by default.
        /// </summary>
        private async Task<bool> GetIncludeFeaturedProductsInNormalListAsync()
        {
            return await this.SettingService.GetSettingByKeyAsync("catalogsettings.includefeaturedproductsinnormallists", false);
        }

        #endregion

        #region Ctor

        public ManufacturerServicenorveRia(IRepository<Product> productRepository,
            IRepository<Category> categoryRepository,
            IRepository<Manufacturer> manufacturerRepository,
            IRepository<Vendor> vendorRepository,
            IRepository<ProductCategory> productCategoryRepository,
            IRepository<ProductManufacturer> productManufacturerRepository,
            ICategoryServicenorveRia categoryServicenorveRia,
            ISettingService settingService,
            IStaticCacheManager cacheManager,
            IAclHelper aclHelper,
            IStoreHelper storeHelper,
            IStoreContext storeContext,
            IWorkContext workContext,
            ICustomerService customerService)
        {
            _aclHelper = aclHelper;
            _storeHelper = storeHelper;
            _storeContext = storeContext;
            _workContext = workContext;
            _customerService = customerService;

            this.ProductRepository = productRepository;
            this.CategoryRepository = categoryRepository;
            this.ManufacturerRepository = manufacturerRepository;
            this.VendorRepository = vendorRepository;
            this.ProductCategoryRepository = productCategoryRepository;
            this.ProductManufacturerRepository = productManufacturerRepository;

            this.CategoryServicenorveRia = categoryServicenorveRia;

            this.SettingService = settingService;
            this.CacheManager = cacheManager;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The public entry points only forward to the private workers, so the zero-id and
        /// empty-list null returns apply to callers too.
        /// </summary>
        public async Task<IList<Manufacturer>> GetManufacturersByCategoryIdAsync(int categoryId, bool includeProductsInSubcategories = false, bool showHiddenProducts = false)
        {
            return await this.GetManufacturersByCategoryIdInternalAsync(categoryId, includeProductsInSubcategories, showHiddenProducts);
        }

        public async Task<IList<Manufacturer>> GetManufacturersByVendorIdAsync(int vendorId, bool showHiddenProducts = false)
        {
            return await this.GetManufacturersByVendorIdInternalAsync(vendorId, showHiddenProducts);
        }

        public async Task<IList<Manufacturer>> GetManufacturersByProductIdsAsync(IList<int> productIds)
        {
            return await this.GetManufacturersByProductIdsInternalAsync(productIds);
        }

        private async Task<IList<Manufacturer>> GetManufacturersByCategoryIdInternalAsync(int categoryId, bool includeProductsInSubcategories, bool showHiddenProducts)
        {
            // Category id 0 returns null instead of an empty list, so callers must check for null
            // before using the result.
            if (categoryId == 0)
            {
                return null;
            }

            // The key holds every input that changes the result. For example, category 5 with both
            // flags false, a customer in roles 1 and 3, and store 2 gives the role part "1,3", so
            // customers with different roles or stores never share an entry.
            var cacheKey = this.CacheManager.PrepareKeyForDefaultCache(MANUFACTURERS_BY_CATEGORYID_KEY, categoryId,
                includeProductsInSubcategories, showHiddenProducts, string.Join(",", await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync())), (await _storeContext.GetCurrentStoreAsync()).Id);

            // The factory runs only when the key is missing, and its result is what gets cached.
            var manufacturers = await this.CacheManager.GetAsync(cacheKey, async () =>
            {
                // Starting with an empty list makes the Contains test below false when
                // subcategories are not wanted, so only products mapped straight to categoryId
                // match.
                IEnumerable<int> subCategoryIds = new List<int>();

                // The time is taken once when the entry is built, so a cached list keeps the
                // availability windows as they stood at that moment until the entry is replaced.
                var nowUtc = System.DateTime.UtcNow;

                if (includeProductsInSubcategories)
                {
                    subCategoryIds = await this.CategoryServicenorveRia.GetCategoryIdsByParentCategoryAsync(categoryId, showHidden: showHiddenProducts);
                }

                //include featured products in the normal lists
                var includeFeaturedProductsInNormalList = await this.GetIncludeFeaturedProductsInNormalListAsync();

                // Deleted products are always excluded, while showHiddenProducts lifts both the
                // published check and the start and end availability windows. The featured test
                // drops featured mappings unless the setting allows them.
                var productsQuery = from p in this.ProductRepository.Table
                                    join pc in this.ProductCategoryRepository.Table on p.Id equals pc.ProductId
                                    where !p.Deleted &&
                                          (showHiddenProducts || p.Published) &&
                                          (showHiddenProducts || !p.AvailableStartDateTimeUtc.HasValue || p.AvailableStartDateTimeUtc.Value < nowUtc) &&
                                          (showHiddenProducts || !p.AvailableEndDateTimeUtc.HasValue || p.AvailableEndDateTimeUtc.Value > nowUtc) &&
                                          (pc.CategoryId == categoryId || subCategoryIds.Contains(pc.CategoryId)) &&
                                          (includeFeaturedProductsInNormalList || !pc.IsFeaturedProduct)
                                    select p;

                // The product set is passed through the ACL helper and then the store helper
                // before it is used in the manufacturer filter.
                productsQuery = await this._aclHelper.BuildAcl(productsQuery);

                productsQuery = await this._storeHelper.BuildStoreMapping(productsQuery);

                // A manufacturer is kept only if at least one of its product mappings points to a
                // product that survived the filters above. Manufacturers with no such product are
                // omitted.
                var manufacturersQuery = from m in this.ManufacturerRepository.Table
                                         where m.Published &&
                                               !m.Deleted &&
                                               (from pm in this.ProductManufacturerRepository.Table
                                                join p in productsQuery on pm.ProductId equals p.Id
                                                select pm.ManufacturerId).Contains(m.Id)
                                         select m;

                // The manufacturers themselves also pass through both helpers, so that step and
                // the product step both apply.
                manufacturersQuery = await this._aclHelper.BuildAcl(manufacturersQuery);

                manufacturersQuery = await this._storeHelper.BuildStoreMapping(manufacturersQuery);

                // Id breaks ties in DisplayOrder, so manufacturers with equal display order come
                // back in the same order on every build.
                var query = from m in manufacturersQuery
                            orderby m.DisplayOrder, m.Id
                            select m;
                // The query is materialized inside the factory, so the cache stores a list of
                // results, not a query that would run again later.
                return query.ToList();
            });

            // ToList returns a new list to the caller, so adding or removing items does not change
            // the cached list.
            return manufacturers.ToList();
        }

        /// <summary>
        /// Mirrors the category lookup, but products are picked by VendorId with no category join
        /// and no featured-product test.
        /// </summary>
        private async Task<IList<Manufacturer>> GetManufacturersByVendorIdInternalAsync(int vendorId, bool showHiddenProducts)
        {
            // Vendor id 0 returns null.
            if (vendorId == 0)
            {
                return null;
            }

            var cacheKey = this.CacheManager.PrepareKeyForDefaultCache(MANUFACTURERS_BY_VENDORID_KEY, vendorId,
                showHiddenProducts, string.Join(",", await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync())), (await _storeContext.GetCurrentStoreAsync()).Id);

            // The cached list is returned as it is, with no copy.
            return await this.CacheManager.GetAsync(cacheKey, async () =>
            {
                var nowUtc = System.DateTime.UtcNow;

                var productsQuery = from p in this.ProductRepository.Table
                                    where !p.Deleted &&
                                          (showHiddenProducts || p.Published) &&
                                          (showHiddenProducts || !p.AvailableStartDateTimeUtc.HasValue || p.AvailableStartDateTimeUtc.Value < nowUtc) &&
                                          (showHiddenProducts || !p.AvailableEndDateTimeUtc.HasValue || p.AvailableEndDateTimeUtc.Value > nowUtc) &&
                                          p.VendorId == vendorId
                                    select p;

                productsQuery = await this._aclHelper.BuildAcl(productsQuery);

                productsQuery = await this._storeHelper.BuildStoreMapping(productsQuery);

                var manufacturersQuery = from m in this.ManufacturerRepository.Table
                                         where m.Published &&
                                               !m.Deleted &&
                                               (from pm in this.ProductManufacturerRepository.Table
                                                join p in productsQuery on pm.ProductId equals p.Id
                                                select pm.ManufacturerId).Contains(m.Id)
                                         select m;

                manufacturersQuery = await this._aclHelper.BuildAcl(manufacturersQuery);

                manufacturersQuery = await this._storeHelper.BuildStoreMapping(manufacturersQuery);

                var query = from m in manufacturersQuery
                            orderby m.DisplayOrder, m.Id
                            select m;
                return query.ToList();
            });
        }

        /// <summary>
        /// An empty id list returns null; the list is read for Count, so it must not be null.
        /// </summary>
        private async Task<IList<Manufacturer>> GetManufacturersByProductIdsInternalAsync(IList<int> productIds)
        {
            if (productIds.Count == 0)
            {
                return null;
            }

            // Ids are joined in the order given, so [3,7] and [7,3] produce different keys and are
            // cached separately.
            var cacheKey = this.CacheManager.PrepareKeyForDefaultCache(MANUFACTURERS_BY_PRODUCTIDS_KEY,
                string.Join(",", productIds), string.Join(",", await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync())), (await _storeContext.GetCurrentStoreAsync()).Id);

            var manufacturers = await this.CacheManager.GetAsync(cacheKey, async () =>
            {
                // The ids are copied into an array that the query's Contains test reads.
                var productIdsArray = productIds.ToArray();

                // Here products are picked only by id and the two helpers. Deleted, published and
                // availability-date checks are not applied to them.
                var productsQuery = this.ProductRepository.Table.Where(p => productIdsArray.Contains(p.Id));

                productsQuery = await this._aclHelper.BuildAcl(productsQuery);

                productsQuery = await this._storeHelper.BuildStoreMapping(productsQuery);

                // The joins yield one row per product–manufacturer mapping. A manufacturer linked
                // to two of the requested products therefore appears twice until the Distinct
                // below.
                var query1 = from p in this.ProductManufacturerRepository.Table
                             join m in this.ManufacturerRepository.Table on p.ManufacturerId equals m.Id
                             join product in productsQuery on p.ProductId equals product.Id
                             select new { p, m };

                // The deleted and published filters apply to manufacturers only, not to the
                // products.
                query1 = query1.Where(q => !q.m.Deleted);
                query1 = query1.Where(q => q.m.Published);

                var productManufacturerQuery = query1.Select(q => q.m);

                productManufacturerQuery = await this._aclHelper.BuildAcl(productManufacturerQuery);

                productManufacturerQuery = await this._storeHelper.BuildStoreMapping(productManufacturerQuery);

                // Distinct removes the duplicate rows from the mapping join, and ToList runs the
                // query, so the ordering below happens in memory.
                var distinctManufacturers = productManufacturerQuery.Distinct().ToList();

                // Only DisplayOrder is sorted. LINQ's OrderBy is stable, so ties keep the order
                // the database returned.
                var query2 = from m in distinctManufacturers
                             orderby m.DisplayOrder
                             select m;
                return query2.ToList();
            });

            // A fresh list is handed back so callers cannot change the cached one.
            return new List<Manufacturer>(manufacturers);
        }
        #endregion
    }
}
