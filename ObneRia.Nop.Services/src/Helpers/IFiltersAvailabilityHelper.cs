/*
 * Declares a stateful filtering contract. The filter DTOs are stored first, then a product query
 * is filtered without being passed them. The available option ids are read back afterward, the
 * manufacturer ids with no input at all.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Helpers
{
    public interface IFiltersAvailabilityHelper
    {
        void SetFilterModelDTOs(SpecificationFilterModelDTO specifiationFilterModelDTO, AttributeFilterModelDTO attributeFilterModelDTO, ManufacturerFilterModelDTO manufacturerFilterModelDTO);

        /// <summary>
        /// Takes no filter DTOs, so the instance relies on SetFilterModelDTOs having been called
        /// before.
        /// </summary>
        IQueryable<Product> FilterProductsAndDetermineAvailableFiltersForLaterRetrieval(IQueryable<Product> products, bool? featuredProducts);

        IList<int> GetAvailableSpecificationAttributeOptionsIdsForFilteredProducts(IList<Product> products);

        IList<int> GetAvailableProductVariantAttributeIdsForFilteredProducts(IList<Product> products);

        /// <summary>
        /// Takes no arguments, so its result must come from state kept by earlier calls on this
        /// instance.
        /// </summary>
        IList<int> GetAvailableManufacturerIdsForFilteredProducts();
    }
}
