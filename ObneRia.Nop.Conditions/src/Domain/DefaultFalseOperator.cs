/*
 * An operator that never matches, whatever values it receives.
 */
namespace ObneRia.Nop.Conditions.Domain
{
    public class DefaultFalseOperator : IOperator
    {
        public bool Match(string value, string attrValue)
        {
            return false;
        }
    }
}
