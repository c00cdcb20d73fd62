/*
 * Data access for EntityMapping rows, each linking an entity, given by EntityType and id, to a
 * category, manufacturer, product or vendor chosen by MappingType.
 */
namespace ObneRia.Nop.Mappings.Services
{
    using ObneRia.Nop.Framework.Domain.Enums;
    using ObneRia.Nop.Mappings.Domain;
    using ObneRia.Nop.Mappings.Domain.Enums;
    using System.Collections.Generic;
    using System.Linq;

    public interface IEntityMappingService
    {
        IList<EntityMapping> GetAllEntityMappings();

        EntityMapping GetEntityMappingById(int id);

        void InsertEntityMapping(EntityMapping entityMapping);

        void UpdateEntityMapping(EntityMapping entityMapping);

        void DeleteEntityMapping(EntityMapping entityMapping);
        void DeleteEntityMappingsByEntityType(EntityType entityType);
        void DeleteEntityMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId);

        /// <summary>
        /// The vendor controller calls this when counts differ, passing the mappings it queried and
        /// the ids of vendors still found.
        /// </summary>
        void RemoveDeletedEntitiesFromEntityMappings(IQueryable<EntityMapping> mappings, IEnumerable<int> availableIds);

        IList<EntityMapping> GetAllMappingsByEntityType(EntityType entityType);

        /// <summary>
        /// Returns IQueryable rather than a list, so callers can add filters, ordering and counts
        /// before it is enumerated.
        /// </summary>
        IQueryable<EntityMapping> GetAllMappingsByEntityTypeEntityIdAndMappingType(EntityType entityType, int entityId, MappingType mappingType);

        EntityMapping GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(EntityType entityType, int entityId,
            int mappedEntityId, MappingType mappingType);

        IList<EntityMapping> GetAllEntityMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId);

        void CopyEntityMappings(EntityType entityType, int entityId, int newEntityId);
    }
}
