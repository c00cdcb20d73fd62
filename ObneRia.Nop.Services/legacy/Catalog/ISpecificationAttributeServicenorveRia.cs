using System.Collections.Generic;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	/// <summary>
	/// The older host's synchronous shape of the specification option lookups.
	/// </summary>
	public interface ISpecificationAttributeServicenorveRia
	{
		IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByCategoryId(
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false);

		IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByIds(IList<int> specificationAttributeOptionIds);

		IList<SpecificationAttributeOption> GetAllSpecificationAttributeOptions(bool includeNotAllowFilteringOptions = false);

		IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByProductId(int productId, bool includeNotAllowFilteringOptions = false);

		IEnumerable<SpecificationAttributeOption> GetSpecificationAttributeOptionsByProductIds(IList<int> productIds, bool showHiddenProducts = false);

		/// <summary>
		/// Each option id with the ids of every option of its specification attribute.
		/// </summary>
		IDictionary<int, IList<int>> GetSpecificationAttributeOptionsDictionary();
	}
}
