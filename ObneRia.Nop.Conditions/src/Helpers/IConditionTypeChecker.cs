using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers;

public interface IConditionTypeChecker<T>
{
    /// <summary>
    /// True for an Include override, false for an Exclude one, null when the entity has none.
    /// </summary>
    Task<bool?> CheckOverridesAsync(Condition condition, T entity);

    Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, T entity);
}
