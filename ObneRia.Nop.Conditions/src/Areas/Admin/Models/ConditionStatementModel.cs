/*
 * Flattens one condition statement for the admin editor, giving its type, property and operator
 * each as a number with matching display text, plus its value and owning group.
 */
namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public class ConditionStatementModel
    {
        public int Id { get; set; }
        public int ConditionGroupId { get; set; }

        public string ConditionType { get; set; }
        public int ConditionTypeId { get; set; }

        public int ConditionPropertyValue { get; set; }
        public string ConditionPropertyText { get; set; }

        public int OperatorTypeValue { get; set; }
        public string OperatorTypeText { get; set; }

        public string Value { get; set; }
        public string Text { get; set; }
    }
}
