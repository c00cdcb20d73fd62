/*
 * Contract for the admin condition editor's models, each keyed by an integer condition property:
 * its value type, its operators, its values filtered by a search term, and the models of a given
 * set of properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers;

public interface IConditionTypeModelBuilder
{
    ConditionPropertyValueType GetConditionPropertyValueType(int conditionProperty);

    Task<IList<ConditionOperatorModel>> GetConditionPropertyOperatorsAsync(int conditionProperty);

    Task<IList<ConditionValueModel>> GetConditionPropertyValuesAsync(int conditionProperty, string searchTerm);

    Task<IList<ConditionPropertyModel>> GetConditionTypePropertiesAsync(IList<int> availableConditionProperties);
}
