using System.Collections.Generic;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
    /// <summary>
    /// The older host's synchronous shape of the manufacturer lookups.
    /// </summary>
    public interface IManufacturerServicenorveRia
    {
        IList<Manufacturer> GetManufacturersByCategoryId(
            int categoryId,
            bool includeProductsInSubcategories = false,
            bool showHiddenProducts = false);

        IList<Manufacturer> GetManufacturersByProductIds(IList<int> productIds);
    }
}
