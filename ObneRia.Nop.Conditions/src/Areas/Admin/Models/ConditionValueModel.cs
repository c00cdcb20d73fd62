/*
 * One text and value pair offered as a preset choice.
 */
namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public class ConditionValueModel
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
