/*
 * Records an override state set for one product under one condition.
 */
using Nop.Core;


namespace ObneRia.Nop.Conditions.Domain
{
    public class ProductOverride : BaseEntity
    {
        public int ConditionId { get; set; }
        public int ProductId { get; set; }
        public OverrideState ProductState { get; set; }
    }
}
