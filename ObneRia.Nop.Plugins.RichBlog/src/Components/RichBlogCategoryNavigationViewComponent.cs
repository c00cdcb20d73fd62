/*
 * Renders the blog category navigation: published categories in the working language are mapped to
 * models, each model is given a post count, and the list is passed to the default view. The counts
 * come from the static cache under a key built from the current store and the working language. On
 * a cache miss, they are loaded in one call for all listed category ids. InvokeAsync must build
 * the model list before SetPostsCountForEachCategoryAsync runs, because that method reads the ids
 * from the list and writes the counts back into the same models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using ObneRia.Nop.Plugins.RichBlog.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Services;
using Nop.Web.Framework.Components;
using ObneRia.Nop.Framework.Components;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogCategoryNavigationViewComponent : BasenorveRiaComponent
    {
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IRichBlogCategoryService _richBlogCategoryService;
        private readonly IRichBlogPostCategoryMappingService _richBlogPostCategoryMappingService;
        private readonly IStaticCacheManager _staticCacheManager;

        public RichBlogCategoryNavigationViewComponent(
            IStoreContext storeContext,
            IWorkContext workContext,
            IRichBlogCategoryService richBlogCategoryService,
            IRichBlogPostCategoryMappingService richBlogPostCategoryMappingService,
            IStaticCacheManager staticCacheManager)
        {
            this._storeContext = storeContext;
            this._workContext = workContext;
            this._richBlogCategoryService = richBlogCategoryService;
            this._richBlogPostCategoryMappingService = richBlogPostCategoryMappingService;
            this._staticCacheManager = staticCacheManager;
        }

        public async Task<IViewComponentResult> InvokeAsync()
        {
            var languageId = (await this._workContext.GetWorkingLanguageAsync()).Id;
            var categories = await this._richBlogCategoryService.GetAllPublishedCategoriesAsync(languageId);
            IList<RichBlogCategoryModel> model = categories.Select(
                x =>
                {
                    return x.ToModel();
                }
            ).ToList();

            // With no published categories, nothing is rendered, and neither the count lookup nor
            // the cache is touched.
            if (model.Count == 0)
            {
                return this.Content(string.Empty);
            }

            // Fills the counts in place, so the same list instance handed to View carries them.
            await this.SetPostsCountForEachCategoryAsync(model);

            return this.View(model);
        }

        private async Task SetPostsCountForEachCategoryAsync(IList<RichBlogCategoryModel> model)
        {
            var categoryIds = model.Select(category => category.Id).ToList();

            // The key varies only by store id and language id, not by the category id list, so
            // counts cached by the first call are reused by later calls for the same store and
            // language.
            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(CacheKeys.RichBlogPostsCountForEachCategoryCacheKey,
                (await this._storeContext.GetCurrentStoreAsync()).Id,
                (await this._workContext.GetWorkingLanguageAsync()).Id);

            var numberOfPostsForEachCategory = await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                return await this._richBlogPostCategoryMappingService.GetBlogPostsCountForEachCategoryAsync(categoryIds);
            });

            // A category missing from the dictionary gets 0. For example, ids [3, 5] with cached
            // counts {3: 4} give 4 and 0.
            foreach (RichBlogCategoryModel category in model)
            {
                if (numberOfPostsForEachCategory.ContainsKey(category.Id))
                {
                    category.NumberOfBlogPosts = numberOfPostsForEachCategory[category.Id];
                }
                else
                {
                    category.NumberOfBlogPosts = 0;
                }
            }
        }
    }
}
