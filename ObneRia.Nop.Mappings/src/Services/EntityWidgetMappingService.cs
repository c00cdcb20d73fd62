/*
 * Reads and writes EntityWidgetMapping rows through one repository. Every list of one entity type,
 * or of one entity, is sorted by DisplayOrder and then by Id. The single-item getters load that
 * sorted list and pick from it in memory. Copying repeats an entity's zone placements for another
 * entity of the same type.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Data;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Services
{
    /// <summary>
    /// The widget zones the suite's entities are placed in; lists come in display order.
    /// </summary>
    public class EntityWidgetMappingService : IEntityWidgetMappingService
    {
        private readonly IRepository<EntityWidgetMapping> _entityWidgetMappingRepository;

        public EntityWidgetMappingService(IRepository<EntityWidgetMapping> entityWidgetMappingRepository)
        {
            _entityWidgetMappingRepository = entityWidgetMappingRepository;
        }

        public EntityWidgetMapping GetEntityWidgetMappingById(int id)
        {
            return _entityWidgetMappingRepository.GetById(id);
        }

        public void UpdateEntityWidgetMapping(EntityWidgetMapping widgetMapping)
        {
            _entityWidgetMappingRepository.Update(widgetMapping);
        }

        public void DeleteEntityWidgetMapping(EntityWidgetMapping widgetMapping)
        {
            _entityWidgetMappingRepository.Delete(widgetMapping);
        }

        public void InsertEntityWidgetMapping(EntityWidgetMapping widgetMapping)
        {
            _entityWidgetMappingRepository.Insert(widgetMapping);
        }

        public void DeleteEntityWidgetMappingByEntityType(EntityType entityType)
        {
            // Every zone placement of the type is loaded first, then deleted one call at a time.
            // With none, nothing happens.
            foreach (var widgetMapping in GetAllEntityWidgetMappingsByEntityType(entityType))
            {
                _entityWidgetMappingRepository.Delete(widgetMapping);
            }
        }

        public IList<EntityWidgetMapping> GetAllEntityWidgetMappingsByEntityType(EntityType entityType)
        {
            return _entityWidgetMappingRepository.Table
                .Where(x => x.EntityType == entityType)
                .OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.Id)
                .ToList();
        }

        public IList<EntityWidgetMapping> GetAllEntityWidgetMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId)
        {
            return _entityWidgetMappingRepository.Table
                .Where(x => x.EntityType == entityType && x.EntityId == entityId)
                .OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.Id)
                .ToList();
        }

        public EntityWidgetMapping GetEntityWidgetMappingByEntityTypeAndEntityId(EntityType entityType, int entityId)
        {
            // When the entity sits in several zones, this gives the one with the lowest
            // DisplayOrder (then Id) and ignores the rest. It returns null when there is none.
            return GetAllEntityWidgetMappingsByEntityTypeAndEntityId(entityType, entityId).FirstOrDefault();
        }

        public EntityWidgetMapping GetEntityWidgetMappingByEntityTypeEntityIdAndWidgetZone(EntityType entityType, int entityId, string widgetZone)
        {
            // The zone match uses string ==, so it is ordinal and case-sensitive. For example,
            // "home_page_top" does not match "Home_Page_Top", and null is returned when no zone
            // matches.
            return GetAllEntityWidgetMappingsByEntityTypeAndEntityId(entityType, entityId).FirstOrDefault(x => x.WidgetZone == widgetZone);
        }

        /// <summary>
        /// Places the new entity in each zone of the entity, in the same order.
        /// </summary>
        public void CopyEntityWidgetMappings(EntityType entityType, int entityId, int newEntityId)
        {
            // The list is read before the inserts, so copying an entity onto itself adds each zone
            // once. The WidgetZone and DisplayOrder values are kept, so the order carries over.
            foreach (var widgetMapping in GetAllEntityWidgetMappingsByEntityTypeAndEntityId(entityType, entityId))
            {
                _entityWidgetMappingRepository.Insert(new EntityWidgetMapping
                {
                    EntityType = entityType,
                    EntityId = newEntityId,
                    WidgetZone = widgetMapping.WidgetZone,
                    DisplayOrder = widgetMapping.DisplayOrder
                });
            }
        }
    }
}
