/*
 * Declares async product counts for a manufacturer or a vendor, with an optional store id
 * defaulting to zero.
 */
using System.Threading.Tasks;
using Nop.Core;

namespace ObneRia.Nop.Services.Catalog
{
	public interface IProductsCountServicenorveRia
	{
		Task<int> GetManufacturerProductNumberAsync(int manufacturerId, int storeId = 0);
		Task<int> GetVendorProductNumberAsync(int vendorId, int storeId = 0);
	}
}
