/*
 * Mirrors the attribute helper for specification filters: one call filters a product query and
 * records potentially available option ids mapped to products, read back through the dictionary
 * property; another returns available option ids for a filtered product list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Helpers
{
    public interface ISpecificationFilterOptionsHelper
    {
        Task<IQueryable<Product>> GetProductsForSpecificationFiltersAndDetermineAvailableSpecificationOptionsForLaterRerievalAsync(
            IQueryable<Product> query,
            SpecificationFilterModelDTO specifiationFilterModelDTO);

        Task<IList<int>> GetAvailableSpecificationAttributeOptionsIdsForFilteredProductsAsync(
            IList<Product> products);

        Dictionary<int, List<Product>> PotentiallyAvailableSpecificationOptionIds { get; }
    }
}
