/*
 * Builds and caches the model that shows a blog post's picture alongside its link and title. The
 * one public method turns the post id, configured image size, connection security and working
 * language into a cache key. On a miss it loads the post, builds its route URL from the post's
 * search engine name, then reads the post's rich blog record for the picture id. Each early return
 * still goes into the cache, so a post without a rich blog record keeps a model with only its URL
 * and title until the cache is cleared.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Media;
using Nop.Services.Blogs;
using Nop.Services.Media;
using Nop.Services.Seo;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public class RichBlogImageModelHelper: IRichBlogImageModelHelper
    {
        private readonly IWorkContext _workContext;
        private readonly IWebHelper _webHelper;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IBlogService _blogService;
        private readonly IPictureService _pictureService;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IUrlHelperFactory _urlHelperFactory;
        private readonly IActionContextAccessor _actionContextAccessor;
        private readonly RichBlogSettings _richBlogSettings;
        private readonly IUrlRecordService _urlRecordService;

        public RichBlogImageModelHelper(
            IWorkContext workContext,
            IStaticCacheManager staticCacheManager,
            IWebHelper webHelper,
            IBlogService blogService,
            IPictureService pictureService,
            IRichBlogPostService richBlogPostService,
            IUrlHelperFactory urlHelperFactory,
            IActionContextAccessor actionContextAccessor,
            RichBlogSettings richBlogSettings, 
            IUrlRecordService urlRecordService)
        {
            this._workContext = workContext;
            this._staticCacheManager = staticCacheManager;
            this._webHelper = webHelper;
            this._blogService = blogService;
            this._pictureService = pictureService;
            this._richBlogPostService = richBlogPostService;
            this._urlHelperFactory = urlHelperFactory;
            this._actionContextAccessor = actionContextAccessor;
            this._richBlogSettings = richBlogSettings;
            this._urlRecordService = urlRecordService;
        }

        /// <summary>
        /// The cache key covers post id, image size, whether the connection is secure and the working
        /// language, since the picture URL, scheme and post URL can differ by each.
        /// </summary>
        public async Task<RichBlogImageModel> PrepareRichBlogImageModelAsync(int blogPostId)
        {
            // The same size goes into the cache key and into the picture URL request, so changing
            // the setting makes a new key instead of returning a URL for the old size.
            var imageSize = this._richBlogSettings.BlogDetailsImageSize;

            // Caching.
            var isSecured = this._webHelper.IsCurrentConnectionSecured();
            var language = await this._workContext.GetWorkingLanguageAsync();

            // Example: post 5, image size 300, a secure request and language 1 give the key
            // parameters 5, 300 and "True-1", since a bool formats as "True" or "False".
            var cacheKey =
                this._staticCacheManager.PrepareKeyForDefaultCache(CacheKeys.RichBlogImageModelCacheKey, blogPostId, imageSize, $"{isSecured}-{language.Id}");

            // The factory runs only when the key is missing, and whatever it returns, partial
            // models included, is stored.
            return await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                var imageModel = new RichBlogImageModel();

                var blogPost = await this._blogService.GetBlogPostByIdAsync(blogPostId);

                if (blogPost == null)
                {
                    // A missing post is cached as an empty model until the rich blog cache prefix
                    // is cleared.
                    return imageModel;
                }

                // The URL helper is built from the action context of the current request, which
                // supplies the route values for RouteUrl.
                var urlHelper = this._urlHelperFactory.GetUrlHelper(this._actionContextAccessor.ActionContext);
                var workingLanguage = await this._workContext.GetWorkingLanguageAsync();

                // With returnDefaultValue false the slug lookup does not fall back to the
                // language-neutral slug.
                imageModel.BlogPostUrl = urlHelper.RouteUrl("BlogPost", new { SeName = await this._urlRecordService.GetSeNameAsync(blogPost, workingLanguage.Id, returnDefaultValue: false, ensureTwoPublishedLanguages: false) });
                imageModel.BlogPostTitle = blogPost.Title;

                var blogPostForImage = await this._richBlogPostService.GetRichBlogPostByBlogPostIdAsync(blogPostId);

                // Here the model already holds the post URL and title, so only the image URL stays
                // empty.
                if (blogPostForImage == null)
                {
                    return imageModel;
                }

                // showDefaultPicture is false, so a post without a picture gets no placeholder
                // URL.
                imageModel.BlogPostImageUrl = await this._pictureService.GetPictureUrlAsync(blogPostForImage.PictureId, imageSize, showDefaultPicture: false, defaultPictureType: PictureType.Entity);

                return imageModel;
            });
        }
    }
}
