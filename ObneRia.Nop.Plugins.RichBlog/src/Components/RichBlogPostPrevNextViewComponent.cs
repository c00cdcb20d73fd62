/*
 * Builds previous/next links for a blog post page. When the setting is off, it returns an empty
 * model at once. Otherwise the model is cached per post and working language. On a cache miss, the
 * post is loaded and its publish time is converted to the user's time zone. The rich blog post
 * service is then asked for the posts before and after that time. Only the SEO names and titles of
 * the two neighbours reach the view.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Blogs;
using Nop.Services.Blogs;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Messages;
using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Services;
namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogPostPrevNextViewComponent : BasenorveRiaComponent
    {
        #region Fields

        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IBlogService _blogService;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly RichBlogSettings _richBlogSettings;
        private readonly IWorkContext _workContext;

        #endregion Fields

        #region Ctor

        public RichBlogPostPrevNextViewComponent(
            IDateTimeHelper dateTimeHelper,
            IStaticCacheManager staticCacheManager,
            IBlogService blogService,
            IRichBlogPostService richBlogPostService,
            RichBlogSettings richBlogSettings,
            IWorkContext workContext)
        {
            this._staticCacheManager = staticCacheManager;
            this._blogService = blogService;
            this._richBlogPostService = richBlogPostService;
            this._richBlogSettings = richBlogSettings;
            this._dateTimeHelper = dateTimeHelper;
            this._workContext = workContext;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <returns>View component result</returns>
        public async Task<IViewComponentResult> InvokeAsync(int blogPostId)
        {
            //is the previous / next navigation enabled?
            var showPrevNextNavigation = this._richBlogSettings.ShowPrevNextNavigation;
            if (showPrevNextNavigation == false)
            {
                // The empty model carries no names or titles, and returning here also skips the
                // cache and the blog service.
                return View(new RichBlogPrevNextModel());
            }

            //try to get the previous and next blog post model from cache
            var cacheKey = this.StaticCacheManager
                .PrepareKeyForDefaultCache(CacheKeys.RichBlogPrevNextModelCacheKey, blogPostId, $"{showPrevNextNavigation}-{(await this._workContext.GetWorkingLanguageAsync()).Id}");

            // The key joins the post id with the flag and working language id; for example, post 7
            // in language 1 gets 7 and True-1, so each language has its own entry. The factory
            // runs only on a miss.
            var cachedModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var prevNextModel = new RichBlogPrevNextModel();
                var blogPost = await this._blogService.GetBlogPostByIdAsync(blogPostId);
                if (blogPost == null)
                {
                    // A missing post is cached as an empty model, so repeat requests for an
                    // unknown id do not reach the database again.
                    return prevNextModel;
                }

                // Scheduled posts are placed by StartDateUtc, and posts without one fall back to
                // CreatedOnUtc. The chosen instant is converted from UTC to the user's time before
                // both neighbour lookups.
                var blogPostDateTime = await this._dateTimeHelper
                    .ConvertToUserTimeAsync(blogPost.StartDateUtc ?? blogPost.CreatedOnUtc, DateTimeKind.Utc);

                var prevBlogPost = await this._richBlogPostService.GetPrevBlogPostAsync(blogPostDateTime);

                var nextBlogPost = await this._richBlogPostService.GetNextBlogPostAsync(blogPostDateTime, blogPost);

                prevNextModel.PreviousBlogPostSeName = prevBlogPost.SEName;
                prevNextModel.PreviousBlogPostTitle = prevBlogPost.Title;
                prevNextModel.NextBlogPostSeName = nextBlogPost.SEName;
                prevNextModel.NextBlogPostTitle = nextBlogPost.Title;

                return prevNextModel;
            });

            return View(cachedModel);
        }

        #endregion Methods
    }
}
