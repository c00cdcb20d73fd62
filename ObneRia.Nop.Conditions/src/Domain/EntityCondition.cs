/*
 * Attaches a condition to one entity, named by its type and id, with a flag for store limits.
 */
using Nop.Core;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Domain
{
    public class EntityCondition : BaseEntity
    {
        public int ConditionId { get; set; }
        public EntityType EntityType { get; set; }
        public int EntityId { get; set; }
        public bool LimitedToStores { get; set; }
    }
}
