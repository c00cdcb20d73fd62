using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;

namespace ObneRia.Nop.Mappings.Extensions
{
    public static class CategoryExtensions
    {
        /// <summary>
        /// Returns the categories in the order of categoryIds. Null or empty input gives an empty
        /// list.
        /// </summary>
        public static IList<Category> GetCategoriesByIds(this ICategoryService categoryService, int[] categoryIds)
        {
            // Avoid fetching all available categories by performing a simple short-circuit.
            if (categoryIds == null || categoryIds.Length == 0)
                return new List<Category>();

            // Load the requested categories from the database in a single statement.
            var categoriesQuery = EngineContext.Current.Resolve<IRepository<Category>>().Table;
            var allCategories = categoriesQuery.Where(category => categoryIds.Contains(category.Id)).ToList();

            // The database is likely to have shuffled the order, so sort the results yourself.
            var sortedCategories = new List<Category>();
            // Ids with no matching category are skipped. A repeated id adds the same category
            // again: [5, 2, 5] gives [5, 2, 5] when both exist.
            foreach (var categoryId in categoryIds)
            {
                var category = allCategories.Find(x => x.Id == categoryId);
                if (category != null)
                    sortedCategories.Add(category);
            }

            return sortedCategories;
        }
    }
}
