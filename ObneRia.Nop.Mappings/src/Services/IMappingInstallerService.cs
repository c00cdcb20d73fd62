/*
 * Declares installing and removing mappings per entity type, each as a blocking call and as a
 * Task-returning call to await.
 */
using System.Threading.Tasks;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Services
{
    public interface IMappingInstallerService
    {
        void InstallMappingsForEntity(EntityType entityType);

        void UnInstallMappingsForEntity(EntityType entityType);

        Task InstallMappingsForEntityAsync(EntityType entityType);

        Task UnInstallMappingsForEntityAsync(EntityType entityType);
    }
}
