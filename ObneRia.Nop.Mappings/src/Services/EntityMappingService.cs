/*
 * Reads and writes EntityMapping rows through one repository, which every method uses. Filtered
 * lists are sorted by DisplayOrder, then by Id, so rows with equal order keep a stable sequence.
 * The one method returning IQueryable leaves the query unexecuted, so a caller can add filters
 * before it runs; every other list is loaded at once. Bulk deletes load the matching rows first
 * and then delete them one repository call at a time.
 */
namespace ObneRia.Nop.Mappings.Services
{
    using global::Nop.Data;
    using ObneRia.Nop.Framework.Domain.Enums;
    using ObneRia.Nop.Mappings.Domain;
    using ObneRia.Nop.Mappings.Domain.Enums;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The mappings of the suite's entities to host entities; lists come in display order.
    /// </summary>
    public class EntityMappingService : IEntityMappingService
    {
        private readonly IRepository<EntityMapping> _entityMappingRepository;

        public EntityMappingService(IRepository<EntityMapping> entityMappingRepository)
        {
            _entityMappingRepository = entityMappingRepository;
        }

        public IList<EntityMapping> GetAllEntityMappings()
        {
            // Unlike the filtered lists, this one is sorted by Id alone.
            return _entityMappingRepository.Table.OrderBy(x => x.Id).ToList();
        }

        public EntityMapping GetEntityMappingById(int id)
        {
            return _entityMappingRepository.GetById(id);
        }

        public void InsertEntityMapping(EntityMapping entityMapping)
        {
            _entityMappingRepository.Insert(entityMapping);
        }

        public void UpdateEntityMapping(EntityMapping entityMapping)
        {
            _entityMappingRepository.Update(entityMapping);
        }

        public void DeleteEntityMapping(EntityMapping entityMapping)
        {
            _entityMappingRepository.Delete(entityMapping);
        }

        public void DeleteEntityMappingsByEntityType(EntityType entityType)
        {
            // The mappings are loaded into a list before the loop, so deleting rows does not
            // disturb what is being enumerated. With no match, nothing is deleted.
            foreach (var entityMapping in GetAllMappingsByEntityType(entityType))
            {
                _entityMappingRepository.Delete(entityMapping);
            }
        }

        public void DeleteEntityMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId)
        {
            // This deletes every mapping type of the entity, not just one.
            foreach (var entityMapping in GetAllEntityMappingsByEntityTypeAndEntityId(entityType, entityId))
            {
                _entityMappingRepository.Delete(entityMapping);
            }
        }

        /// <summary>
        /// Deletes the mappings whose mapped entity is not among the available ids.
        /// </summary>
        public void RemoveDeletedEntitiesFromEntityMappings(IQueryable<EntityMapping> mappings, IEnumerable<int> availableIds)
        {
            // Copying the ids once means a lazy sequence is enumerated a single time. Contains on
            // a list is linear, so the cost grows with the number of mappings times the number of
            // ids.
            var available = availableIds.ToList();

            // The query runs first and the filter works in memory. For example, with mapped ids 3,
            // 5 and 7 and available ids {3, 7}, only the mapping to 5 is deleted. An empty
            // availableIds deletes every mapping passed in.
            foreach (var entityMapping in mappings.ToList().Where(x => !available.Contains(x.MappedEntityId)))
            {
                _entityMappingRepository.Delete(entityMapping);
            }
        }

        public IList<EntityMapping> GetAllMappingsByEntityType(EntityType entityType)
        {
            return _entityMappingRepository.Table
                .Where(x => x.EntityType == entityType)
                .OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.Id)
                .ToList();
        }

        /// <summary>
        /// The query is not executed here; each enumeration by the caller queries the store again.
        /// </summary>
        public IQueryable<EntityMapping> GetAllMappingsByEntityTypeEntityIdAndMappingType(EntityType entityType, int entityId, MappingType mappingType)
        {
            return _entityMappingRepository.Table
                .Where(x => x.EntityType == entityType && x.EntityId == entityId && x.MappingType == mappingType)
                .OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.Id);
        }

        public EntityMapping GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(EntityType entityType, int entityId,
            int mappedEntityId, MappingType mappingType)
        {
            // The first match in the ordered query is the one with the lowest DisplayOrder, then
            // the lowest Id. The result is null when there is none.
            return GetAllMappingsByEntityTypeEntityIdAndMappingType(entityType, entityId, mappingType)
                .FirstOrDefault(x => x.MappedEntityId == mappedEntityId);
        }

        public IList<EntityMapping> GetAllEntityMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId)
        {
            return _entityMappingRepository.Table
                .Where(x => x.EntityType == entityType && x.EntityId == entityId)
                .OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.Id)
                .ToList();
        }

        /// <summary>
        /// Gives the new entity a copy of each mapping of the entity, in the same order.
        /// </summary>
        public void CopyEntityMappings(EntityType entityType, int entityId, int newEntityId)
        {
            // The source rows are read once, before any insert, so copying an entity onto itself
            // doubles each mapping once rather than looping. The copies keep each DisplayOrder
            // (for example 0 and 1), so their order matches.
            foreach (var entityMapping in GetAllEntityMappingsByEntityTypeAndEntityId(entityType, entityId))
            {
                _entityMappingRepository.Insert(new EntityMapping
                {
                    EntityType = entityType,
                    EntityId = newEntityId,
                    MappedEntityId = entityMapping.MappedEntityId,
                    MappingType = entityMapping.MappingType,
                    DisplayOrder = entityMapping.DisplayOrder
                });
            }
        }
    }
}
