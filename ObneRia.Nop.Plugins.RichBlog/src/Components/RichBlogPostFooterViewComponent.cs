/*
 * Renders the footer under a blog post. It loads the post and, if the post exists, builds a footer
 * model with the post's SEO name, title, image URL and published categories, plus a list of
 * related posts, each with its own title, SEO name, image, categories and overview. The model is
 * built inside a cache factory, so later requests for the same post, connection security and
 * language reuse the stored model. The view also receives a flag saying whether it is on the
 * post's details page.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Blogs;
using Nop.Web.Framework.Components;
using System.Linq;
using Nop.Core;
using Nop.Core.Caching;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Services;
using ObneRia.Nop.Framework.Components;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Localization;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogPostFooterViewComponent : BasenorveRiaComponent
    {
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IBlogService _blogService;
        private readonly IWebHelper _webHelper;
        private readonly IWorkContext _workContext;
        private readonly IRelatedBlogPostService _relatedBlogPostService;
        private readonly IRichBlogCategoryService _richBlogCategoryService;
        private readonly IRichBlogImageModelHelper _richBlogImageModelHelper;

        public RichBlogPostFooterViewComponent(IStaticCacheManager staticCacheManager,
            IBlogService blogService,
            IWebHelper webHelper,
            IWorkContext workContext,
            IRichBlogCategoryService richBlogCategoryService,
            IRelatedBlogPostService relatedBlogPostService,
            IRichBlogImageModelHelper richBlogImageModelHelper)
        {
            this._staticCacheManager = staticCacheManager;
            this._blogService = blogService;
            this._webHelper = webHelper;
            this._workContext = workContext;
            this._richBlogCategoryService = richBlogCategoryService;
            this._relatedBlogPostService = relatedBlogPostService;
            this._richBlogImageModelHelper = richBlogImageModelHelper;
        }

        /// <summary>
        /// isBlogDetailsPage is neither in the cache key nor in the cached model, so one cached
        /// model serves both the details page and other pages.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync(int blogPostId, bool isBlogDetailsPage = false)
        {
            var blogPost = await this._blogService.GetBlogPostByIdAsync(blogPostId);
            if (blogPost == null)
            {
                // An unknown id renders empty content instead of failing, and nothing is cached
                // for it.
                return this.Content(string.Empty);
            }

            // The key combines the post id with whether the current connection is secured and the
            // working language, so each such combination gets a separate cached model.
            var workingLanguage = await this._workContext.GetWorkingLanguageAsync();
            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(CacheKeys.RichBlogFooterModelCacheKey, blogPost.Id, $"{this._webHelper.IsCurrentConnectionSecured()}-{workingLanguage.Id}");
            // The factory runs only when the key is missing, so titles, images and categories are
            // fixed when the entry is built and stay that way while it remains cached.
            var model = await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var result = new RichBlogPostFooterModel();
                result.BlogPostSEName = await this.UrlRecordService.GetSeNameAsync(blogPost, workingLanguage.Id);
                // SelectAwait awaits each related post's projection before the next one starts.
                // Each projection makes its own SEO-name, image and category lookups, so three
                // related posts mean three of each.
                result.RelatedBlogPosts = await (await this._relatedBlogPostService.GetRelatedBlogPostsForPostAsync(blogPostId)).SelectAwait(async bp => new RelatedBlogPostModel()
                {
                    RelatedBlogPostTitle = bp.Title,
                    RelatedBlogPostSEName = await this.UrlRecordService.GetSeNameAsync(bp, workingLanguage.Id),
                    RelatedBlogPostImgUrl = (await  this._richBlogImageModelHelper.PrepareRichBlogImageModelAsync(bp.Id)).BlogPostImageUrl,
                    Categories = (await this._richBlogCategoryService.GetAllPublishedCategoriesForPostAsync(bp.Id, workingLanguage.Id)).Select(x => x.ToModel()).ToList(),
                    RelatedBlogPostBodyOverview = bp.BodyOverview
                }).ToListAsync(); 

                // Categories are filtered by the working language, which is also part of the cache
                // key, so cached category names match the request's language.
                result.Categories = (await this._richBlogCategoryService.GetAllPublishedCategoriesForPostAsync(blogPostId, workingLanguage.Id)).Select(x => x.ToModel()).ToList();
                result.BlogPostImgUrl = (await this._richBlogImageModelHelper.PrepareRichBlogImageModelAsync(blogPostId)).BlogPostImageUrl;
                result.BlogPostTitle = blogPost.Title;
                return result;
            });

            // This is set after the cache lookup, so it reflects the current call even when the
            // model comes from the cache.
            this.ViewBag.IsBlogDetailsPage = isBlogDetailsPage;
            return this.View(model);
        }
    }
}
