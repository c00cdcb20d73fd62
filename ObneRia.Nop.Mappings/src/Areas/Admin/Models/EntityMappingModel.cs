/*
 * Admin-side model naming an entity by type and id plus its mapping type; the registrar maps it
 * onto EntityMapping.
 */
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models
{
    public class EntityMappingModel
    {
        public EntityType EntityType { get; set; }
        public int EntityId { get; set; }
        public MappingType MappingType { get; set; }
    }
}
