/*
 * Declares async manufacturer lookups by category, optionally counting products in subcategories,
 * by vendor, and by a list of product ids; every optional flag defaults to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
    public interface IManufacturerServicenorveRia
    {
        Task<IList<Manufacturer>> GetManufacturersByCategoryIdAsync(
            int categoryId, 
            bool includeProductsInSubcategories = false, 
            bool showHiddenProducts = false);

        Task<IList<Manufacturer>> GetManufacturersByVendorIdAsync(
            int vendorId, 
            bool showHiddenProducts = false);

        Task<IList<Manufacturer>> GetManufacturersByProductIdsAsync(IList<int> productIds);
    }
}
