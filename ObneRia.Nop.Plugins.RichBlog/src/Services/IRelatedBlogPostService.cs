/*
 * Contract for maintaining links between a blog post and its related posts. It lists a post's
 * relations either as admin models or as core blog posts, and it loads, inserts, updates and
 * deletes single RichBlogRelatedBlog mappings.
 */
using Nop.Core.Domain.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    public interface IRelatedBlogPostService
    {
        Task<IList<RelatedBlogPostAdminModel>> GetAllRelatedBlogPostsAsync(int blogPostId);

        Task<IList<BlogPost>> GetRelatedBlogPostsForPostAsync(int blogPostId);

        /// <summary>
        /// Takes the mapping's own ID, not a blog post ID.
        /// </summary>
        Task<RichBlogRelatedBlog> GetRelatedBlogPostMappingAsync(int id);

        Task InsertRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost);

        Task UpdateRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost);

        Task DeleteRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost);

        /// <summary>
        /// Takes the post and candidate related-post IDs, so callers can test a pair before
        /// inserting it again.
        /// </summary>
        Task<bool> MappingsExistAsync(int blogPostId, int relatedBlogPostId);
    }
}
