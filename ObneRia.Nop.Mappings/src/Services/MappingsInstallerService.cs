/*
 * Clears every entity mapping and widget mapping stored for one entity type, and does the same
 * work on install and on uninstall. Install therefore creates nothing, and a type starts with no
 * mappings left over. The async variants call the synchronous methods on the calling thread and
 * return a task that has already completed.
 */
using System.Threading.Tasks;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Services
{
    public class MappingsInstallerService : IMappingInstallerService
    {
        private readonly IEntityMappingService _entityMappingService;
        private readonly IEntityWidgetMappingService _entityWidgetMappingService;

        public MappingsInstallerService(IEntityMappingService entityMappingService, 
            IEntityWidgetMappingService entityWidgetMappingService)
        {
            _entityMappingService = entityMappingService;
            _entityWidgetMappingService = entityWidgetMappingService;
        }

        /// <summary>
        /// Entity mappings are deleted before widget mappings. If the first delete throws, the
        /// widget mappings stay in place.
        /// </summary>
        public void InstallMappingsForEntity(EntityType entityType)
        {
            _entityMappingService.DeleteEntityMappingsByEntityType(entityType);
            _entityWidgetMappingService.DeleteEntityWidgetMappingByEntityType(entityType);
        }

        public void UnInstallMappingsForEntity(EntityType entityType)
        {
            _entityMappingService.DeleteEntityMappingsByEntityType(entityType);
            _entityWidgetMappingService.DeleteEntityWidgetMappingByEntityType(entityType);
        }

        public Task InstallMappingsForEntityAsync(EntityType entityType)
        {
            // Any exception is thrown to the caller directly and is not stored in the returned
            // task.
            InstallMappingsForEntity(entityType);
            return Task.CompletedTask;
        }

        public Task UnInstallMappingsForEntityAsync(EntityType entityType)
        {
            UnInstallMappingsForEntity(entityType);
            return Task.CompletedTask;
        }
    }
}
