/*
 * Narrows product and other entity queries to what the current store may show, unless catalog
 * settings turn store limits off; in that case the query comes back unchanged. Each method reads
 * the current store once and builds a deferred query. That query keeps entities not limited to
 * stores, plus those with a store mapping row for that store.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Stores;
using Nop.Data;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Services.Helpers
{
    public class StoreHelper : IStoreHelper
    {
        #region Fields

        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly IStoreContext _storeContext;
        private readonly CatalogSettings _catalogSettings;

        #endregion

        #region Constructor

        public StoreHelper(
            IRepository<StoreMapping> storeMappingRepository,
            IStoreContext storeContext,
            CatalogSettings catalogSettings)
        {
            _storeMappingRepository = storeMappingRepository;
            _storeContext = storeContext;
            _catalogSettings = catalogSettings;
        }
        #endregion

        #region Public methods

        public async Task<IQueryable<Product>> GetProductsForCurrentStoreAsync(IQueryable<Product> productsQuery)
        {
            if (_catalogSettings.IgnoreStoreLimitations)
            {
                return productsQuery;
            }

            var currentStore = await _storeContext.GetCurrentStoreAsync();
            var storeId = currentStore.Id;

            // Left join on product Id and the entity name "Product". DefaultIfEmpty keeps products
            // with no mapping rows, so the where clause can let unlimited ones through.
            return from product in productsQuery
                   join storeMapping in _storeMappingRepository.Table
                       on new { EntityId = product.Id, EntityName = nameof(Product) }
                       equals new { storeMapping.EntityId, storeMapping.EntityName } into productStoreMappings
                   from storeMapping in productStoreMappings.DefaultIfEmpty()
                   where !product.LimitedToStores || storeId == storeMapping.StoreId
                   select product;
        }

        public async Task<IQueryable<T>> BuildStoreMapping<T>(IQueryable<T> query) where T : BaseEntity, IStoreMappingSupported
        {
            if (_catalogSettings.IgnoreStoreLimitations)
            {
                return query;
            }

            var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
            // The mapping's entity name is the runtime type name of T, so mapping rows must be
            // stored under exactly that name to match.
            var entityName = typeof(T).Name;

            // An Any subquery checks for a mapping row whose entity name, entity Id and store Id
            // all match.
            return from entity in query
                   where !entity.LimitedToStores ||
                         _storeMappingRepository.Table.Any(sm => sm.EntityName == entityName &&
                                                                 sm.EntityId == entity.Id &&
                                                                 sm.StoreId == storeId)
                   select entity;
        }

        #endregion
    }
}
