/*
 * Case-insensitive substring tests that ask whether attrValue contains value.
 */
using System;

namespace ObneRia.Nop.Conditions.Domain
{
    public class ContainsOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            // An empty value is contained in every string, so it matches any attrValue.
            return attrValue.ToLower().Contains(value.ToLower());
        }
    }

    public class DoesNotContainOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            return !attrValue.ToLower().Contains(value.ToLower());
        }
    }


}
