using System.Collections.Generic;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	/// <summary>
	/// The older host's synchronous shape of the category lookups.
	/// </summary>
	public interface ICategoryServicenorveRia
	{
		Category GetCategoryById(int categoryId);

		/// <summary>
		/// The direct children of the category.
		/// </summary>
		IList<Category> GetAllCategoriesByParentCategoryId(int parentCategoryId, bool showHidden = false);

		/// <summary>
		/// The direct children, or with includeSubCategoriesFromAllLevels every descendant.
		/// </summary>
		IList<Category> GetCategoriesByParentCategoryId(
			int parentCategoryId,
			bool includeSubCategoriesFromAllLevels = false,
			bool showHidden = false);
	}
}
