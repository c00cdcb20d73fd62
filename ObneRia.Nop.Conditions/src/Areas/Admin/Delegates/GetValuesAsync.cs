/*
 * Declares the callback signature that turns a search term into a list of condition value models,
 * awaited asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Areas.Admin.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Delegates
{
    public delegate Task<IList<ConditionValueModel>> GetValuesAsync(string searchTerm);
}
