/*
 * The negation of the equal rule: numeric inequality when both strings parse, otherwise text
 * inequality.
 */
namespace ObneRia.Nop.Conditions.Domain
{
    public class NotEqualOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // "2.50" against "2.5" parses as equal, so there is no match; "a" against "b" does not
            // parse and matches by text.
            if (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDecimal)
                && decimal.TryParse(attrValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out attrValueDecimal))
            {
                return (valueDecimal != attrValueDecimal);
            }
            else
            {
                return (value != attrValue);
            }
        }
    }
}
