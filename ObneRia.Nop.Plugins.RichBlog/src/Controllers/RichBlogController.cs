/*
 * Serves the public listing of blog posts in one rich blog category. Category turns the slug from
 * the route into a URL record and checks plugin activation, store mapping and publication.
 * PrepareBlogPostListModelAsync then pages that category's posts for the current store and
 * language and builds each one through the core blog model factory. The List view receives the
 * model, and the category's SEO parts are added to the page head.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Seo;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Controllers;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.UI;
using Nop.Web.Models.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Controllers
{
    public class RichBlogController : BasePublicController
    {
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly IBlogModelFactory _blogModelFactory;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IRichBlogCategoryService _richBlogCategoryService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly INopHtmlHelper _nopHtmlHelper;
        private readonly RichBlogSettings _richBlogSettings;
        private readonly WidgetSettings _widgetSettings;
        private readonly BlogSettings _blogSettings;

        public RichBlogController(IWorkContext workContext,
            IStoreContext storeContext,
            IWebHelper webHelper,
            IRichBlogPostService richBlogPostService,
            IRichBlogCategoryService richBlogCategoryService,
            IUrlRecordService urlRecordService,
            IStoreMappingService storeMappingService,
            INopHtmlHelper nopHtmlHelper,
            IBlogModelFactory blogModelFactory,
            BlogSettings blogSettings,
            WidgetSettings widgetSettings,
            RichBlogSettings richBlogSettings
            )
        {
            _nopHtmlHelper = nopHtmlHelper;
            _blogModelFactory = blogModelFactory;
            _workContext = workContext;
            _storeContext = storeContext;
            _richBlogPostService = richBlogPostService;
            _richBlogCategoryService = richBlogCategoryService;
            _storeMappingService = storeMappingService;
            _urlRecordService = urlRecordService;

            _blogSettings = blogSettings;
            _widgetSettings = widgetSettings;
            _richBlogSettings = richBlogSettings;
        }

        /// <summary>
        /// pageNumber is one-based; 0, the default, and 1 both give the first page after the
        /// decrement and clamp in PrepareBlogPostListModelAsync.
        /// </summary>
        public async Task<IActionResult> Category(string SeName, int pageNumber = 0)
        {
            // Both the setting and an active widget entry are required; with either one off,
            // visitors are sent to the home page.
            if (!_richBlogSettings.Enabled
                || !_widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.RichBlog"))
            {
                return RedirectToRoute("HomePage");
            }

            // The URL record's entity id is taken as the category id; an empty slug or an unknown
            // record ends on the not-found page.
            var urlRecord = await _urlRecordService.GetBySlugAsync(SeName);
            if (string.IsNullOrEmpty(SeName) || urlRecord == null)
            {
                return RedirectToAction("PageNotFound", "Common");
            }

            var categoryId = urlRecord.EntityId;
            var currentCategory = await _richBlogCategoryService.GetCategoryByIdAsync(categoryId);
            // A category mapped away from the current store gets a 404 result, while an
            // unpublished one redirects to the not-found page.
            if (!await _storeMappingService.AuthorizeAsync(currentCategory))
            {
                return InvokeHttp404();
            }

            if (!currentCategory.Published)
            {
                return RedirectToAction("PageNotFound", "Common");
            }

            var model = await this.PrepareBlogPostListModelAsync(categoryId, pageNumber);

            _nopHtmlHelper.AddMetaDescriptionParts(currentCategory.SEODescription);
            _nopHtmlHelper.AddMetaKeywordParts(currentCategory.SEOKeywords);
            _nopHtmlHelper.AddTitleParts(currentCategory.SEOTitle);
            // The category name is exposed under this key; SetCategoryNameAsync has already stored
            // it under category-name as well.
            model.CustomProperties.Add("CurrentCategoryName", currentCategory.Name);

            return View("List", model);
        }

        /// <summary>
        /// A pageSize of zero or less falls back to the core blog PostsPageSize setting. The page
        /// number becomes a zero-based index: 3 gives index 2, while 0 or 1 give 0.
        /// </summary>
        private async Task<BlogPostListModel> PrepareBlogPostListModelAsync(int categoryId,
            int pageNumber = 0, int pageSize = 0)
        {
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();
            var store = await _storeContext.GetCurrentStoreAsync();
            var storeId = store.Id;
            var languageId = workingLanguage.Id;

            var model = new BlogPostListModel
            {
                WorkingLanguageId = languageId
            };

            pageNumber--;

            if (pageSize <= 0)
            {
                pageSize = _blogSettings.PostsPageSize;
            }

            if (pageNumber < 0)
            {
                pageNumber = 0;
            }

            // The service filters by category, store and language and returns a paged list, which
            // supplies both the paging links and the posts.
            var blogPostsInList = await _richBlogPostService
                .GetBlogPostsByCategoryIdAndLanguageIdAsync(categoryId, storeId, languageId, pageNumber, pageSize);

            model.PagingFilteringContext.LoadPagedList(blogPostsInList);

            await this.SetCategoryNameAsync(model, categoryId);

            // Each item is a core BlogPost prepared without comments, so the List view can use the
            // standard blog post models.
            model.BlogPosts = await blogPostsInList
                .SelectAwait(async x =>
                {
                    var blogPostModel = new BlogPostModel();
                    await _blogModelFactory.PrepareBlogPostModelAsync(blogPostModel, x, false);
                    return blogPostModel;
                })
                .ToListAsync();

            return model;
        }

        /// <summary>
        /// The category-name key is always added, holding an empty string when no category exists
        /// for the id, so a view reading it always finds the key.
        /// </summary>
        private async Task SetCategoryNameAsync(BlogPostListModel model, int categoryId)
        {
            var category = await _richBlogCategoryService.GetCategoryByIdAsync(categoryId);
            model.CustomProperties.Add("category-name", string.Empty);
            if (category != null)
            {
                model.CustomProperties["category-name"] = category.Name;
            }
        }
    }
}
