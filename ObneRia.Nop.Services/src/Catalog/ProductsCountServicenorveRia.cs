/*
 * Counts the products of one manufacturer or one vendor that are undeleted, published and inside
 * their availability window at the time of the call. When the catalog settings do not ignore ACL,
 * the query is narrowed by the current customer's role ids. When a positive store id is passed and
 * store limits are not ignored, it is narrowed by that store's mappings. Both methods build the
 * same chain of filters on a deferred query, run it once as a distinct-id count, and cache
 * nothing.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Vendors;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Customers;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Services.Catalog
{
    public class ProductsCountServicenorveRia : IProductsCountServicenorveRia
    {
        #region Fields

        /// <summary>
        /// Injected once in the constructor; _catalogSettings decides whether the ACL and store
        /// joins are added at all.
        /// </summary>
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly IRepository<AclRecord> _aclRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly CatalogSettings _catalogSettings;
        private readonly IWorkContext _workContext;
        private readonly ICustomerService _customerService;

        #endregion

        #region Ctor

        public ProductsCountServicenorveRia(IRepository<Product> productRepository,
            IRepository<ProductManufacturer> productManufacturerRepository,
            IRepository<AclRecord> aclRepository,
            IRepository<StoreMapping> storeMappingRepository,
            CatalogSettings catalogSettings,
            IWorkContext workContext,
            ICustomerService customerService)
        {
            this._productRepository = productRepository;
            this._productManufacturerRepository = productManufacturerRepository;
            this._aclRepository = aclRepository;
            this._storeMappingRepository = storeMappingRepository;
            this._catalogSettings = catalogSettings;
            this._workContext = workContext;
            this._customerService = customerService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The join on the mapping table ties each product to the manufacturer. A product mapped to
        /// this manufacturer twice yields two rows, which the distinct count later reduces to one.
        /// </summary>
        public async Task<int> GetManufacturerProductNumberAsync(int manufacturerId, int storeId = 0)
        {
            var query = from p in this._productRepository.Table
                        join pm in this._productManufacturerRepository.Table on p.Id equals pm.ProductId
                        where pm.ManufacturerId == manufacturerId
                        select p;

            query = query.Where(p => !p.Deleted);
            query = query.Where(p => p.Published);

            // UtcNow sits inside the expression, so the time used is the one current when the
            // query runs.
            query = query.Where(p => !p.AvailableStartDateTimeUtc.HasValue || p.AvailableStartDateTimeUtc.Value < System.DateTime.UtcNow);
            query = query.Where(p => !p.AvailableEndDateTimeUtc.HasValue || p.AvailableEndDateTimeUtc.Value > System.DateTime.UtcNow);

            // When IgnoreAcl is set, the role lookup is skipped and every product passing the
            // earlier filters is counted.
            if (!this._catalogSettings.IgnoreAcl)
            {
                var customer = await this._workContext.GetCurrentCustomerAsync();

                var allowedCustomerRolesIds = await this._customerService.GetCustomerRoleIdsAsync(customer);

                // The left join keeps products with no ACL rows. A product not subject to ACL
                // passes whatever its rows say. A subject product with rows for roles 1 and 2,
                // viewed by a customer in role 1, passes through its role-1 row only.
                query = from p in query
                         join acl in this._aclRepository.Table
                             on new { p1 = p.Id, p2 = "Product" } equals new { p1 = acl.EntityId, p2 = acl.EntityName }
                             into p_acl
                         from acl in p_acl.DefaultIfEmpty()
                         where !p.SubjectToAcl || allowedCustomerRolesIds.Contains(acl.CustomerRoleId)
                         select p;
            }
            // The default storeId of 0 skips the store filter. A product not limited to stores
            // passes, while a limited one needs a mapping row for storeId.
            if (storeId > 0 && !this._catalogSettings.IgnoreStoreLimitations)
            {
                query = from p in query
                         join sm in this._storeMappingRepository.Table
                             on new { p1 = p.Id, p2 = "Product" } equals new { p1 = sm.EntityId, p2 = sm.EntityName }
                             into p_sm
                         from sm in p_sm.DefaultIfEmpty()
                         where !p.LimitedToStores || storeId == sm.StoreId
                         select p;
            }
            // Counts distinct ids, so products that stay duplicated after the ACL or store joins
            // are counted once, for example a product allowed to two of the customer's
            // roles counts 1.
            return await query.Select(p => p.Id).Distinct().CountAsync();
        }

        /// <summary>
        /// Uses the same visibility, ACL and store rules as the manufacturer count, but selects
        /// products by VendorId instead of a mapping join.
        /// </summary>
        public async Task<int> GetVendorProductNumberAsync(int vendorId, int storeId = 0)
        {
            var query = this._productRepository.Table.
                Where(p => p.VendorId == vendorId && !p.Deleted && p.Published);

            query = query.Where(p => !p.AvailableStartDateTimeUtc.HasValue ||
                p.AvailableStartDateTimeUtc.Value < System.DateTime.UtcNow);

            query = query.Where(p => !p.AvailableEndDateTimeUtc.HasValue ||
                p.AvailableEndDateTimeUtc.Value > System.DateTime.UtcNow);

            // The customer and role ids are loaded only when this branch runs.
            if (!this._catalogSettings.IgnoreAcl)
            {
                var customer = await this._workContext.GetCurrentCustomerAsync();

                var allowedCustomerRolesIds = await this._customerService.GetCustomerRoleIdsAsync(customer);

                query = from p in query
                         join acl in this._aclRepository.Table
                             on new { p1 = p.Id, p2 = "Product" } equals new { p1 = acl.EntityId, p2 = acl.EntityName }
                             into p_acl
                         from acl in p_acl.DefaultIfEmpty()
                         where !p.SubjectToAcl || allowedCustomerRolesIds.Contains(acl.CustomerRoleId)
                         select p;
            }
            // Store filtering again needs both a positive storeId and store limits left on.
            if (storeId > 0 && !this._catalogSettings.IgnoreStoreLimitations)
            {
                query = from p in query
                         join sm in this._storeMappingRepository.Table
                             on new { p1 = p.Id, p2 = "Product" } equals new { p1 = sm.EntityId, p2 = sm.EntityName }
                             into p_sm
                         from sm in p_sm.DefaultIfEmpty()
                         where !p.LimitedToStores || storeId == sm.StoreId
                         select p;
            }
            // The counting step is the same as in the manufacturer count, because the left joins
            // can repeat a product here too.
            return await query.Select(p => p.Id).Distinct().CountAsync();
        }

        #endregion
    }
}
