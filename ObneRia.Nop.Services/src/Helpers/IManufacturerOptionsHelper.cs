/*
 * Declares manufacturer filtering over a whole product query and for a single product. It also
 * lets the available manufacturer ids be read back afterward.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Helpers
{
    public interface IManufacturerOptionsHelper
    {
        IQueryable<Product> GetProductsForManufacturerFiltersAndDetermineAvailableManufacturerOptionsForLaterRetrieval(IQueryable<Product> query, ManufacturerFilterModelDTO manufacturerFilterModelDTO);

        /// <summary>
        /// Takes no arguments, so the ids must come from state this instance kept from an earlier
        /// call.
        /// </summary>
        IList<int> GetAvailableManufacturerIds();

        bool DetermineWhetherPotentialProductMeetsManufacturerFilters(Product product, ManufacturerFilterModelDTO manufacturerFilterModelDTO);
    }
}
