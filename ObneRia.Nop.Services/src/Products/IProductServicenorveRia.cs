/*
 * Declares one async operation that updates a list of products in bulk.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Products
{
	public interface IProductServicenorveRia 
	{
		Task UpdateBulkAsync(IList<Product> products);
	}
}
