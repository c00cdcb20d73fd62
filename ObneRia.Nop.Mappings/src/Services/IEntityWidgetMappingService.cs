/*
 * Declares the contract for reading, saving, deleting and copying EntityWidgetMapping records,
 * which are looked up by entity type, entity id and widget zone.
 */
using System.Collections.Generic;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Services
{
    public interface IEntityWidgetMappingService
    {
        EntityWidgetMapping GetEntityWidgetMappingById(int id);

        void UpdateEntityWidgetMapping(EntityWidgetMapping widgetMapping);

        void DeleteEntityWidgetMapping(EntityWidgetMapping widgetMapping);

        void InsertEntityWidgetMapping(EntityWidgetMapping widgetMapping);

        void DeleteEntityWidgetMappingByEntityType(EntityType entityType);

        IList<EntityWidgetMapping> GetAllEntityWidgetMappingsByEntityType(EntityType entityType);

        IList<EntityWidgetMapping> GetAllEntityWidgetMappingsByEntityTypeAndEntityId(EntityType entityType, int entityId);

        /// <summary>
        /// Returns one mapping, where the method above returns a list for the same type and id.
        /// </summary>
        EntityWidgetMapping GetEntityWidgetMappingByEntityTypeAndEntityId(EntityType entityType, int entityId);

        EntityWidgetMapping GetEntityWidgetMappingByEntityTypeEntityIdAndWidgetZone(EntityType entityType, int entityId, string widgetZone);

        /// <summary>
        /// Takes one entity type for both ids, so a copy stays under the same type and only the id
        /// changes.
        /// </summary>
        void CopyEntityWidgetMappings(EntityType entityType, int entityId, int newEntityId);
    }
}
