using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// The admin form of an entity's link to its condition.
    /// </summary>
    public class EntityConditionModel
    {
        public int Id { get; set; }
        public int ConditionId { get; set; }
        public EntityType EntityType { get; set; }
        public int EntityId { get; set; }
        public bool LimitedToStores { get; set; }
    }
}
