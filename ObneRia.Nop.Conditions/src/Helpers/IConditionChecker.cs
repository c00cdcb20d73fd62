using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers;

public interface IConditionChecker
{
    /// <summary>
    /// Whether the condition holds for the given entities (customer, product, category, ...).
    /// </summary>
    Task<bool> CheckAsync(Condition condition, IList<BaseEntity> entities);
}
