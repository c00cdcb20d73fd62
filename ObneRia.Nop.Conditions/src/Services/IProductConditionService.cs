using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Services
{
	/// <summary>
	/// Product condition service interface
	/// </summary>
	public interface IProductConditionService
	{
		/// <summary>
		/// Gets products that match a condition by evaluating all its condition groups
		/// </summary>
		/// <param name="condition">A condition</param>
		/// <returns>An IList of products</returns>
		Task<IList<Product>> GetProductsBasedOnAConditionAsync(Condition condition);
	}
}
