/*
 * Contract for the records that link blog posts to categories. Covers insert, update and delete,
 * lookup of one category/post pair, and the links for one post or one category, either loaded as
 * lists or as queries. It also counts posts per category for a list of category IDs and checks
 * whether a link exists.
 */
using ObneRia.Nop.Plugins.RichBlog.Domain;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    public interface IRichBlogPostCategoryMappingService
    {
        Task InsertAsync(RichBlogPostCategoryMapping mapping);

        Task UpdateAsync(RichBlogPostCategoryMapping mapping);

        Task DeleteAsync(RichBlogPostCategoryMapping mapping);

        /// <summary>
        /// The category ID comes first here, while MappingExistsAsync takes the blog post ID first.
        /// </summary>
        Task<RichBlogPostCategoryMapping> GetMappingAsync(int categoryId, int blogPostId);

        Task<List<RichBlogPostCategoryMapping>> GetMappingsForCategoryAsync(int categoryId);

        Task<List<RichBlogPostCategoryMapping>> GetMappingsForPostAsync(int blogPostId);

        /// <summary>
        /// The IQueryable variants run synchronously and defer the query until the result is
        /// enumerated, so callers can add filters first.
        /// </summary>
        IQueryable<RichBlogPostCategoryMapping> GetMappingsForPostAsQuerable(int blogPostId);

        IQueryable<RichBlogPostCategoryMapping> GetMappingsForCategoryAsQuerable(int categoryId);

        Task<Dictionary<int, int>> GetBlogPostsCountForEachCategoryAsync(List<int> listOfCategoryIds);

        Task<bool> MappingExistsAsync(int blogPostId, int categoryId);
    }
}
