/*
 * Records an override state set for one customer under one condition.
 */
using Nop.Core;


namespace ObneRia.Nop.Conditions.Domain
{
    public class CustomerOverride : BaseEntity
    {
        public int ConditionId { get; set; }
        public int CustomerId { get; set; }
        public OverrideState OverrideState { get; set; }
    }
}
