/*
 * Turns a statement's OperatorType into the IOperator that the type checkers use to compare the
 * statement's value with an entity's value.
 */
using System;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class OperatorFactory : IOperatorFactory
    {
        /// <summary>
        /// Each call returns a new operator instance, so no operator state carries over between
        /// statements. The operator type is compared branch by branch against the eight supported
        /// values.
        /// </summary>
        public IOperator CreateOperator(ConditionStatement conditionStatement)
        {
            if (conditionStatement.OperatorType == OperatorType.EqualTo)
            {
                return new EqualOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.NotEqualTo)
            {
                return new NotEqualOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.GreaterThan)
            {
                return new GreaterThanOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.LessThan)
            {
                return new LessThanOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.GreaterThanOrEqualTo)
            {
                return new GreaterThanOrEqualToOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.LessThanOrEqualTo)
            {
                return new LessThanOrEqualToOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.Contains)
            {
                return new ContainsOperator();
            }
            else if (conditionStatement.OperatorType == OperatorType.DoesNotContain)
            {
                return new DoesNotContainOperator();
            }

            // Any operator type not listed above falls back to DefaultFalseOperator, rather than
            // throwing an exception.
            return new DefaultFalseOperator();
        }
    }
}
