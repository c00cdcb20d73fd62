using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Services.Blogs;

namespace ObneRia.Nop.Plugins.RichBlog.Extensions
{
    public static class BlogExtensions
    {
        /// <summary>
        /// Gets all blog posts by language and store identifier.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="languageId">Language identifier; 0 if you want to get all records</param>
        /// <param name="storeId">Store identifier; 0 if you want to get all records</param>
        /// <param name="pageIndex">Page index.</param>
        /// <param name="pageSize">Page size.</param>
        /// <returns>Blog posts.</returns>
        public static async Task<IPagedList<BlogPost>> SearchBlogPostsAsync(this IBlogService blogService, string title, int storeId, int languageId, int pageIndex, int pageSize)
        {
            // With a title, all posts are loaded and filtered first, then the matches are paged, so
            // the total count covers every match.
            var blogPosts = await blogService.GetAllBlogPostsAsync(storeId, languageId, pageIndex: String.IsNullOrEmpty(title) ? pageIndex : 0, pageSize: String.IsNullOrEmpty(title) ? pageSize : int.MaxValue);

            if (String.IsNullOrEmpty(title))
            {
                return blogPosts;
            }
                
            // Contains is an ordinal, case sensitive match. A null title on a post would throw
            // here.
            var matchedBlogPosts = blogPosts.Where(blogPost => blogPost.Title.Contains(title));
            return new PagedList<BlogPost>(matchedBlogPosts.ToList(), pageIndex, pageSize);
        }
    }
}
