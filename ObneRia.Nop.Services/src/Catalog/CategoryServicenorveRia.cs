/*
 * Reads categories that are not deleted and, unless showHidden is set, are published, in display
 * order with the id breaking ties. GetCategoriesByParentCategoryIdAsync can walk the tree by
 * recursion, which GetCategoryIdsByParentCategoryAsync uses to collect a category together with
 * all its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace ObneRia.Nop.Services.Catalog
{
	public class CategoryServicenorveRia : ICategoryServicenorveRia
	{
		#region Fields

		private readonly IRepository<Category> _categoryRepository;

		#endregion

		#region Ctor

		public CategoryServicenorveRia(IRepository<Category> categoryRepository)
		{
			_categoryRepository = categoryRepository;
		}

		#endregion

		#region Methods

		public async Task<IList<Category>> GetCategoriesByParentCategoryIdAsync(
			int parentCategoryId,
			bool includeSubCategoriesFromAllLevels = false,
			bool showHidden = false)
		{
			// Runs synchronously; when all levels are requested, each child found issues one more
			// query.
			var categories = _categoryRepository.Table
				.Where(c => c.ParentCategoryId == parentCategoryId && !c.Deleted && (showHidden || c.Published))
				.OrderBy(c => c.DisplayOrder)
				.ThenBy(c => c.Id)
				.ToList();

			var result = new List<Category>();

			foreach (var category in categories)
			{
				result.Add(category);

				if (includeSubCategoriesFromAllLevels)
				{
					// Each child is followed at once by its own subtree, depth first: children A
					// and B of the parent, with C under A, give A, C, B.
					result.AddRange(await GetCategoriesByParentCategoryIdAsync(category.Id, true, showHidden));
				}
			}

			return result;
		}

		/// <summary>
		/// The category itself comes first, then the ids of its subcategories from all levels.
		/// </summary>
		public async Task<List<int>> GetCategoryIdsByParentCategoryAsync(
			int categoryId,
			bool showHidden = false)
		{
			var categoryIds = new List<int> { categoryId };

			categoryIds.AddRange((await GetCategoriesByParentCategoryIdAsync(categoryId, true, showHidden)).Select(c => c.Id));

			return categoryIds;
		}

		public Task<IList<Category>> GetAvailableCategoriesAsync(bool showHidden = false)
		{
			// Sorting by parent id first keeps the categories that share a parent together, in
			// display order; the returned task is already complete.
			IList<Category> categories = _categoryRepository.Table
				.Where(c => !c.Deleted && (showHidden || c.Published))
				.OrderBy(c => c.ParentCategoryId)
				.ThenBy(c => c.DisplayOrder)
				.ThenBy(c => c.Id)
				.ToList();

			return Task.FromResult(categories);
		}

		#endregion
	}
}
