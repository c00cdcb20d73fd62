/*
 * Declares async category lookups: children of a parent, optionally across all levels; the ids of
 * categories under a category; and the available categories, each with an optional show-hidden
 * flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	public interface ICategoryServicenorveRia  
	{
		Task<IList<Category>> GetCategoriesByParentCategoryIdAsync(
			int parentCategoryId,
			bool includeSubCategoriesFromAllLevels = false,
			bool showHidden = false);

		Task<List<int>> GetCategoryIdsByParentCategoryAsync(
			int categoryId,
			bool showHidden = false);

		Task<IList<Category>> GetAvailableCategoriesAsync(bool showHidden = false);
	}
}
