/*
 * Adapts the host's category service to the older synchronous interface; every call passes
 * straight through except the all-levels child lookup, which is built here by recursion.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	/// <summary>
	/// Category lookups of the older host over its category service.
	/// </summary>
	public class CategoryServicenorveRia : ICategoryServicenorveRia
	{
		private readonly ICategoryService _categoryService;

		public CategoryServicenorveRia(ICategoryService categoryService)
		{
			_categoryService = categoryService;
		}

		public Category GetCategoryById(int categoryId)
		{
			return _categoryService.GetCategoryById(categoryId);
		}

		public IList<Category> GetAllCategoriesByParentCategoryId(int parentCategoryId, bool showHidden = false)
		{
			return _categoryService.GetAllCategoriesByParentCategoryId(parentCategoryId, showHidden);
		}

		public IList<Category> GetCategoriesByParentCategoryId(int parentCategoryId, bool includeSubCategoriesFromAllLevels = false, bool showHidden = false)
		{
			var children = _categoryService.GetAllCategoriesByParentCategoryId(parentCategoryId, showHidden);
			if (!includeSubCategoriesFromAllLevels)
				return children;

			// Depth-first: each child is followed by all its descendants before the next child, so
			// children A (with A1) and B give A, A1, B; showHidden applies at every level.
			return children.SelectMany(c => new[] { c }.Concat(GetCategoriesByParentCategoryId(c.Id, true, showHidden))).ToList();
		}
	}
}
