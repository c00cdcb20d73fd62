using System.Threading.Tasks;
using Nop.Core.Caching;
using Nop.Core.Domain.Security;
using Nop.Core;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Plugins.Core.Services
{
    public class PermissionServicenorveRia : PermissionService
    {
        private readonly IRepository<PermissionRecord> _permissionRecordRepository;

        public PermissionServicenorveRia(ICustomerService customerService,
            ILocalizationService localizationService,
            IRepository<PermissionRecord> permissionRecordRepository,
            IRepository<PermissionRecordCustomerRoleMapping> permissionRecordCustomerRoleMappingRepository,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext) : base(customerService, localizationService, permissionRecordRepository, permissionRecordCustomerRoleMappingRepository, staticCacheManager, workContext)
        {
            this._permissionRecordRepository = permissionRecordRepository;
        }

        /// <summary>
        /// Hides every permission whose system name contains "ObneRia" (case-sensitive as written
        /// in LINQ) from the full list, sorted by display name. This reads the table directly on
        /// each call rather than going through the base class cache.
        /// </summary>
        public override async Task<IList<PermissionRecord>> GetAllPermissionRecordsAsync()
        {
            var permissions = _permissionRecordRepository.Table
                .Where(pr => !pr.SystemName.Contains("ObneRia"))
                .OrderBy(pr => pr.Name);

            return await permissions.ToListAsync();
        }
    }
}
