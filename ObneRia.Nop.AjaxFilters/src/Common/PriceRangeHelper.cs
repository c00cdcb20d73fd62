using System;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.AjaxFilters.Common
{
    public static class PriceRangeHelper
    {
        /// <summary>
        /// Widens the range by the step at each end (a lower end not below 0), so that a price
        /// shown rounded at the edge of the range is inside it.
        /// </summary>
        public static void AdjustPriceRange(PriceRange priceRange, decimal step)
        {
            if (priceRange.From.HasValue)
            {
                priceRange.From = Math.Max(0, priceRange.From.Value - step);
            }

            if (priceRange.To.HasValue)
            {
                priceRange.To = priceRange.To.Value + step;
            }
        }
    }
}
