/*
 * Declares one method that builds an IOperator from a given ConditionStatement.
 */
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers;

public interface IOperatorFactory
{
    IOperator CreateOperator(ConditionStatement conditionStatement);
}
