using Nop.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Core;

public static class BaseEntityExtensions
{
    /// <summary>
    /// Ids missing from the array get index -1, so those items come first; OrderBy is stable, so
    /// ties keep their input order.
    /// </summary>
    public static IList<T> SortAs<T>(this IList<T> items, int[] ids) where T : BaseEntity
    {
        // Order by index over the ids, such that the sorting matches
        return items.OrderBy(x => Array.IndexOf(ids, x.Id)).ToList();
    }
}
