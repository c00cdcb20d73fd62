/*
 * A group of condition statements belonging to one condition.
 */
using Nop.Core;


namespace ObneRia.Nop.Conditions.Domain
{
    public class ConditionGroup : BaseEntity
    {
        public int ConditionId { get; set; }
    }
}
