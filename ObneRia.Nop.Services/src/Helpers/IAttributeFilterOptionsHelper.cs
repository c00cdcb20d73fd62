/*
 * Declares attribute filtering of a product query that also records which attribute options remain
 * potentially available, exposed as a map from option id to products. Other methods return
 * available product variant attribute ids for a filtered product list and check whether one
 * product meets the filters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Helpers
{
    public interface IAttributeFilterOptionsHelper
    {
        Task<IQueryable<Product>> GetProductsForAttributeFiltersAndDetermineAvailableAttributeOptionsForLaterRerievalAsync(
            IQueryable<Product> query, 
            AttributeFilterModelDTO attributeFilterModelDTO);

        Task<IList<int>> GetAvailableProductVariantAttributeIdsForFilteredProductsAsync(
            IList<Product> products);

        Dictionary<int, List<Product>> PotentiallyAvailableAttributeOptionIds { get; }

        Task<bool> DetermineWhetherPotentialProductMeetsAttributeFiltersAsync(
            Product product, 
            AttributeFilterModelDTO attributeFilterModelDTO);
    }
}
