/*
 * Narrows an entity query to what the current customer's roles may see, unless the catalog
 * settings turn ACL off. The role ids are read once per call, and the condition is composed onto
 * the query rather than run here.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Customers;

namespace ObneRia.Nop.Services.Helpers
{
    public class AclHelper : IAclHelper
    {
        #region Fields

        private readonly IRepository<AclRecord> _aclRepository;
        private readonly IWorkContext _workContext;
        private readonly ICustomerService _customerService;
        private readonly CatalogSettings _catalogSettings;

        #endregion

        #region Constructor

        public AclHelper(
            IRepository<AclRecord> aclRepository,
            IWorkContext workContext,
            ICustomerService customerService,
            CatalogSettings catalogSettings)
        {
            _aclRepository = aclRepository;
            _workContext = workContext;
            _customerService = customerService;
            _catalogSettings = catalogSettings;
        }

        #endregion

        #region Public methods

        public async Task<IQueryable<T>> BuildAcl<T>(IQueryable<T> query) where T : BaseEntity, IAclSupported
        {
            if (_catalogSettings.IgnoreAcl)
            {
                return query;
            }

            var customerRoleIds = await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync());
            // The short type name is matched, so a Product query looks for ACL records with the
            // entity name "Product".
            var entityName = typeof(T).Name;

            // An entity that is not subject to ACL always passes; otherwise one record with its
            // type, its id and any of the roles is enough, looked up in the ACL table within the
            // same query.
            return from entity in query
                   where !entity.SubjectToAcl ||
                         _aclRepository.Table.Any(acl => acl.EntityName == entityName &&
                                                         acl.EntityId == entity.Id &&
                                                         customerRoleIds.Contains(acl.CustomerRoleId))
                   select entity;
        }

        #endregion
    }
}
