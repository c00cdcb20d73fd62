/*
 * One stored rule inside a condition group: a condition type, a property number, an operator and
 * the value to compare.
 */
using Nop.Core;


namespace ObneRia.Nop.Conditions.Domain
{
    public class ConditionStatement : BaseEntity
    {
        public ConditionType ConditionType { get; set; }
        public int ConditionProperty { get; set; }
        public OperatorType OperatorType { get; set; }
        public string Value { get; set; }
        public int ConditionGroupId { get; set; }
    }
}
