/*
 * Declares async vendor lookups by category, optionally spanning subcategories, and by
 * manufacturer, with show-hidden flags defaulting to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Vendors;

namespace ObneRia.Nop.Services.Catalog
{
	public interface IVendorServicenorveRia
	{
		Task<IList<Vendor>> GetVendorsByCategoryIdAsync(
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false);

		Task<IList<Vendor>> GetVendorsByManufacturerIdAsync(int manufacturerId, bool showHiddenProducts = false);
	}
}
