/*
 * Declares async queries for specification attribute options: by an id list, by an id list within
 * one specification, by category, manufacturer or vendor, by one product or several, and all
 * options. Two further methods return dictionaries from an int key to a list of ints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	public interface  ISpecificationAttributeServicenorveRia 
	{
		Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByIdsAndSpecificationIdAsync(
			IList<int> specificationAttributeOptionIds, 
			int specificationId);

		Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByCategoryIdAsync(
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false);

		Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByManufacturerIdAsync(
			int manufacturerId,
			bool showHiddenProducts = false);

		Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByVendorIdAsync(
			int vendorId,
			bool showHiddenProducts = false);

		Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByIdsAsync(
			IList<int> specificationAttributeOptionIds);
    
		/// <summary>
		/// The flag for options that do not allow filtering defaults to false here and in the
		/// by-product lookup.
		/// </summary>
		Task<IList<SpecificationAttributeOption>> GetAllSpecificationAttributeOptionsAsync(
			bool includeNotAllowFilteringOptions = false);

        Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByProductIdAsync(
			int productId,
			bool includeNotAllowFilteringOptions = false);

		Task<IEnumerable<SpecificationAttributeOption>> GetSpecificationAttributeOptionsByProductIdsAsync(
			IList<int> productIds, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Takes a product query rather than a list, so callers pass whatever filtering they have
		/// already composed on it.
		/// </summary>
		Task<IDictionary<int, IList<int>>> GetSpecificationAttributeOptionsDictionaryForProductsAsync(
			IQueryable<Product> products);

		Task<IDictionary<int, IList<int>>> GetSpecificationAttributeOptionsDictionaryAsync();
	}
}
