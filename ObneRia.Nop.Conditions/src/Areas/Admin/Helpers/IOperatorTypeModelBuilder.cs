/*
 * Contract for four asynchronously built operator lists (boolean, equality only, all numeric
 * comparisons and string), each as ConditionOperatorModel items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Areas.Admin.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers;

public interface IOperatorTypeModelBuilder
{
    Task<List<ConditionOperatorModel>> BooleanOperatorsAsync();

    Task<List<ConditionOperatorModel>> EqualOperatorAsync();

    Task<List<ConditionOperatorModel>> AllNumericOperatorsAsync();

    Task<List<ConditionOperatorModel>> StringOperatorsAsync();
}
