/*
 * Four ordering operators that parse both strings as invariant-culture decimals and compare value
 * on the left against attrValue on the right. Any string that fails to parse yields false, so
 * these operators are not complements of each other: for "abc", both less-than and
 * greater-than-or-equal return false.
 */
namespace ObneRia.Nop.Conditions.Domain
{
    public class LessThanOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // Value "5" and attrValue "10" parse to 5 and 10, so 5 < 10 matches; "5" against "5"
            // does not.
            return (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDecimal)
                && decimal.TryParse(attrValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out attrValueDecimal) 
                && (valueDecimal < attrValueDecimal));
        }
    }

    public class GreaterThanOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // Mirrors less-than: "10" against "5" matches, and equal numbers do not.
            return (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDecimal)
                && decimal.TryParse(attrValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out attrValueDecimal) 
                && (valueDecimal > attrValueDecimal));
        }
    }

    public class LessThanOrEqualToOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // Adds equality to less-than, so "5" against "5.00" matches, since both parse to 5.
            return (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDecimal)
                && decimal.TryParse(attrValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out attrValueDecimal) 
                && (valueDecimal <= attrValueDecimal));
        }
    }

    public class GreaterThanOrEqualToOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // With NumberStyles.Any, "1,000" parses to 1000, so it matches against "999".
            return (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDecimal)
                && decimal.TryParse(attrValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out attrValueDecimal) 
                && (valueDecimal >= attrValueDecimal));
        }
    }
}
