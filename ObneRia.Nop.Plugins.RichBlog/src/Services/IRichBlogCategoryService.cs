/*
 * Contract for reading and maintaining blog categories: listing all of them or only published
 * ones, listing those attached to one post, searching by name within a store, loading one by ID,
 * and inserting, updating or deleting one.
 */
using ObneRia.Nop.Plugins.RichBlog.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    public interface IRichBlogCategoryService
    {
        Task<List<RichBlogCategory>> GetAllCategoriesAsync(int storeId = 0);

        Task<List<RichBlogCategory>> GetAllPublishedCategoriesAsync(int languageId = 0);

        Task<List<RichBlogCategory>> GetAllCategoriesForPostAsync(int blogPostId, int languageId = 0);

        Task<List<RichBlogCategory>> GetAllPublishedCategoriesForPostAsync(int blogPostId, int languageId = 0);

        /// <summary>
        /// Unlike the listing methods, the store ID here has no default and must be passed.
        /// </summary>
        Task<List<RichBlogCategory>> SearchCategoriesAsync(string categoryName, int storeId);

        Task<RichBlogCategory> GetCategoryByIdAsync(int id);

        Task InsertCategoryAsync(RichBlogCategory category);

        Task UpdateCategoryAsync(RichBlogCategory category);

        Task DeleteCategoryAsync(RichBlogCategory category);
    }
}
