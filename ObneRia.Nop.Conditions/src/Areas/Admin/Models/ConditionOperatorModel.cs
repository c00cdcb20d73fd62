/*
 * Pairs an operator's numeric value with the text shown for it.
 */
namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public class ConditionOperatorModel
    {
        public int OperatorTypeValue { get; set; }
        public string OperatorTypeText { get; set; }
    }
}
