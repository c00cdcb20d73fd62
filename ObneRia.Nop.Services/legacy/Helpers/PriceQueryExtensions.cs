using System;
using System.Linq;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Helpers
{
    public static class PriceQueryExtensions
    {
        /// <summary>
        /// The lowest and the highest price (Item1, Item2) of the variants, each priced by the given
        /// function; 0 and 0 when there are none.
        /// </summary>
        public static Tuple<decimal, decimal> MaxMinPricesByPredicates(this IQueryable<ProductVariant> source, Func<ProductVariant, decimal> price)
        {
            var prices = source.AsEnumerable().Select(price).ToList();
            return prices.Count == 0 ? Tuple.Create(0m, 0m) : Tuple.Create(prices.Min(), prices.Max());
        }
    }
}
