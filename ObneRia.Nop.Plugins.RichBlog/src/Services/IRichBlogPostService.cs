/*
 * Contract for rich blog post data: fetching a number of rich posts, searching core posts by
 * title, language and store, and loading, inserting, updating or deleting the RichBlogPost for a
 * core post ID. It also pages posts by category, looks up a post's image ID, and finds the
 * previous and next posts around a creation date.
 */
using Nop.Core;
using Nop.Core.Domain.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    public interface IRichBlogPostService
    {
        Task<IList<RichBlogPost>> GetRichBlogPostsAsync(int numberRichBlogPostsToGet, int languageId = 0);

        Task<IList<BlogPost>> SearchPostsAsync(string postTitle, int languageId, int storeId);

        Task<RichBlogPost> GetRichBlogPostByBlogPostIdAsync(int blogPostId);

        Task InsertRichBlogPostAsync(RichBlogPost richBlogPost);

        Task UpdateRichBlogPostAsync(RichBlogPost richBlogPost);

        Task DeleteRichBlogPostAsync(RichBlogPost richBlogPost);

        /// <summary>
        /// Returns one page, picked by pageIndex and pageSize, of the posts in the given category
        /// for that store and language.
        /// </summary>
        Task<IPagedList<BlogPost>> GetBlogPostsByCategoryIdAndLanguageIdAsync(int categoryId, int storeId, int languageId, int pageIndex, int pageSize);

        Task<IList<BlogPost>> GetBlogPostsByCategoryIdAsync(int categoryId);

        Task<int> GetRichBlogPostImageIdByBlogPostIdAsync(int blogPostId);

        /// <summary>
        /// Previous and next lookups use the current post's creation time as the reference point;
        /// the next lookup also takes the current post itself.
        /// </summary>
        Task<PrevNextBlogPostModel> GetPrevBlogPostAsync(DateTime createdOn);

        Task<PrevNextBlogPostModel> GetNextBlogPostAsync(DateTime createdOn, BlogPost currentBlogPost);
    }
}
