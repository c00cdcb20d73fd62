/*
 * Renders the home page block of blog posts with shortened preview text and pictures. InvokeAsync
 * builds a cache key and calls PrepareHomePageCachedRichBlogModelsAsync only on a cache miss. That
 * key is made from the store, the language, whether the connection is secure, and the two size
 * settings. The prepare method pairs each plugin post with its core blog post and fills the
 * standard model through the core blog model factory. It then shortens the preview text, sets the
 * theme and the home picture URL, and sorts the list newest first. An empty list renders no
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Services.Blogs;
using Nop.Services.Media;
using Nop.Web.Factories;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Models;

using Nop.Web.Framework.Components;

using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Framework.Theme;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogHomePageViewComponent : BasenorveRiaComponent
    {
        private readonly IHtmlHelper _htmlHelper;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly IBlogModelFactory _blogModelFactory;
        private readonly IPictureService _pictureService;
        private readonly IWebHelper _webHelper;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IBlogService _blogService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly RichBlogSettings _richBlogSettings;

        public RichBlogHomePageViewComponent(IStaticCacheManager staticCacheManager,
            IWebHelper webHelper, IWorkContext workContext, IStoreContext storeContext,
            RichBlogSettings richBlogSettings, IHtmlHelper htmlHelper, IBlogModelFactory blogModelFactory,
            IPictureService pictureService, IRichBlogPostService richBlogPostService,
            IBlogService blogService)
        {
            this._staticCacheManager = staticCacheManager;
            this._webHelper = webHelper;
            this._workContext = workContext;
            this._storeContext = storeContext;
            this._richBlogSettings = richBlogSettings;
            this._htmlHelper = htmlHelper;
            this._blogModelFactory = blogModelFactory;
            this._pictureService = pictureService;
            this._richBlogPostService = richBlogPostService;
            this._blogService = blogService;
        }

        public async Task<IViewComponentResult> InvokeAsync()
        {
            var currentStore = await this._storeContext.GetCurrentStoreAsync();
            var language = await this._workContext.GetWorkingLanguageAsync();

            // Each of these values is part of the cache key, so a change in a setting or a switch
            // between secure and plain connections selects a separate cached list.
            var currentConnectionSecured = this._webHelper.IsCurrentConnectionSecured();
            var numberOfBlogPostsToShow = this._richBlogSettings.NumberOfBlogPostsToShow;
            var numberOfCharactersInBlogPostPreviewOnHomePage =
                this._richBlogSettings.NumberOfCharactersInBlogPostPreviewOnHomePage;

            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(CacheKeys.RichBlogHomePageModelCacheKey,
                currentStore.Id, language.Id, currentConnectionSecured, numberOfBlogPostsToShow, numberOfCharactersInBlogPostPreviewOnHomePage);

            var cachedModel = await this._staticCacheManager.GetAsync(cacheKey,
                async () => await this.PrepareHomePageCachedRichBlogModelsAsync());

            // With no posts, empty content is returned instead of an empty view.
            if (cachedModel.Count == 0)
            {
                return this.Content(string.Empty);
            }

            return this.View(cachedModel);
        }

        private async Task<IList<BlogPostModelnorveRia>> PrepareHomePageCachedRichBlogModelsAsync()
        {
            // The service applies the post count limit. The order it returns does not matter,
            // because the list is re-sorted at the end.
            var richBlogPosts = await this._richBlogPostService.GetRichBlogPostsAsync(this._richBlogSettings.NumberOfBlogPostsToShow, (await this._workContext.GetWorkingLanguageAsync()).Id);

            var blogPostModels = new List<BlogPostModelnorveRia>();
            foreach (RichBlogPost richBlogPost in richBlogPosts)
            {
                var blogPostModel = new BlogPostModelnorveRia();

                // Each plugin post points to a core blog post through BlogPostId. The core factory
                // fills the fields read below, such as Body, BodyOverview and CreatedOn, and the
                // false argument skips preparing comments.
                var blogPost = await this._blogService.GetBlogPostByIdAsync(richBlogPost.BlogPostId);
                await this._blogModelFactory.PrepareBlogPostModelAsync(blogPostModel, blogPost, false);

                // A preview limit of zero or less leaves both Body and BodyOverview untouched.
                if (this._richBlogSettings.NumberOfCharactersInBlogPostPreviewOnHomePage > 0)
                {
                    var excludedTags = this._htmlHelper.GetTagsToBeExcluded(this._richBlogSettings.ExcludedTags, ',');

                    // The overview is preferred, and the full body is shortened only when the
                    // overview is null or empty. The length is capped at the text's own length: a
                    // limit of 300 with a 120-character overview gives 120.
                    if (!string.IsNullOrEmpty(blogPostModel.BodyOverview))
                    {
                        var previewTextLength = Math.Min(this._richBlogSettings.NumberOfCharactersInBlogPostPreviewOnHomePage, blogPostModel.BodyOverview.Length);
                        blogPostModel.BodyOverview = await this._htmlHelper.GetBlogPostPreviewAsync(previewTextLength, blogPostModel.BodyOverview, excludedTags);
                    }
                    else
                    {
                        var previewTextLength = Math.Min(this._richBlogSettings.NumberOfCharactersInBlogPostPreviewOnHomePage, blogPostModel.Body.Length);
                        blogPostModel.Body = await this._htmlHelper.GetBlogPostPreviewAsync(previewTextLength, blogPostModel.Body, excludedTags);
                    }
                }

                // Resolved again for each post, always with the same plugin name.
                blogPostModel.Theme = await ThemeHelper.GetPluginThemeAsync("ObneRia.Nop.Plugins.RichBlog");

                // A post with picture id 0 keeps HomePagePictureUrl unset. Otherwise the URL is
                // requested at the HomePageImageSize setting.
                if (richBlogPost.HomePagePictureId > 0)
                {
                    blogPostModel.HomePagePictureUrl = await this._pictureService.GetPictureUrlAsync(richBlogPost.HomePagePictureId, this._richBlogSettings.HomePageImageSize);
                }

                blogPostModels.Add(blogPostModel);
            }

            // Newest first by CreatedOn, whatever order the service returned.
            blogPostModels = blogPostModels.OrderByDescending(x => x.CreatedOn).ToList();

            return blogPostModels;
        }
    }
}
