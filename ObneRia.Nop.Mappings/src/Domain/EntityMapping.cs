using Nop.Core;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain.Enums;

namespace ObneRia.Nop.Mappings.Domain
{
    /// <summary>
    /// Links one entity (EntityType plus EntityId) to another entity id, with a display order and a
    /// mapping type. Rows live in SS_MAP_EntityMapping, and both enum properties are stored as
    /// Int32 columns.
    /// </summary>
    public class EntityMapping : BaseEntity
    {
        /// <summary>
        /// Entity type
        /// </summary>
        public EntityType EntityType { get; set; }

        /// <summary>
        /// Entity identifier
        /// </summary>
        public int EntityId { get; set; }

        /// <summary>
        /// Entity mapping identifier
        /// </summary>
        public int MappedEntityId { get; set; }

        /// <summary>
        /// Display order
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Mapping type
        /// </summary>
        public MappingType MappingType { get; set; }
    }
}
