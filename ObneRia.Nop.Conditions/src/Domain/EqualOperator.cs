/*
 * Compares two strings as numbers when both parse, otherwise as exact text.
 */
using System.Globalization;

namespace ObneRia.Nop.Conditions.Domain
{
    public class EqualOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            decimal valueDecimal;
            decimal attrValueDecimal;

            // Invariant parsing with NumberStyles.Any makes "1.0" and "1" both parse to 1, so they
            // match; "abc" against "ABC" falls to a case-sensitive text comparison and fails.
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDecimal) 
            && decimal.TryParse(attrValue, NumberStyles.Any, CultureInfo.InvariantCulture, out attrValueDecimal))
            {
                return (valueDecimal == attrValueDecimal);
            }
            else
            {
                return (value == attrValue);
            }
        }
    }
}
