using Nop.Core;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Domain
{
    /// <summary>
    /// Places one entity (EntityType plus EntityId) in a widget zone with a display order. Rows
    /// live in SS_MAP_EntityWidgetMapping.
    /// </summary>
    public class EntityWidgetMapping : BaseEntity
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
        /// Widget zone
        /// </summary>
        public string WidgetZone { get; set; }

        /// <summary>
        /// Display order
        /// </summary>
        public int DisplayOrder { get; set; }
    }
}
