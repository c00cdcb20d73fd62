using System.Collections.Generic;
using ObneRia.Nop.Conditions.Areas.Admin.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Delegates
{
    /// <summary>
    /// Returns value suggestions matching the given search term.
    /// </summary>
    public delegate IList<ConditionValueModel> GetValues(string searchTerm);
}
