using System.Collections.Generic;

namespace ObneRia.Nop.Framework.KendoUI
{
    /// <summary>
    /// The filter state a grid or dropdown list sends with its data request.
    /// </summary>
    public class GridFilters
    {
        public IList<GridFilter> Filters { get; set; }
    }

    public class GridFilter
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }
}
