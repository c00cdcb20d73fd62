/*
 * Declares store filtering: one method narrows a product query to the current store, the other
 * applies store mapping to any store-mapped entity query.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Stores;

namespace ObneRia.Nop.Services.Helpers
{
	public interface IStoreHelper
	{
		Task<IQueryable<Product>> GetProductsForCurrentStoreAsync(IQueryable<Product> productsQuery);

		Task<IQueryable<T>> BuildStoreMapping<T>(IQueryable<T> query) where T : BaseEntity, IStoreMappingSupported;
	}
}
