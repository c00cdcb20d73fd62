/*
 * Serves the admin pages of the rich blog plugin: it shows and saves the plugin settings per store
 * scope, stores the extra picture data of each blog post, lists a category's blog posts as grid
 * JSON and rebuilds the Lucene search index. The Settings GET action loads the settings for the
 * active store scope, fills the widget-zone dropdowns from the install helper and, for a specific
 * store, marks which values have store overrides. The Settings POST action adds the plugin to the
 * active widget list if needed, writes every property through the store-scope helper, then clears
 * the setting cache. RichBlogTab saves a post's rich record, re-indexes that post and then drops
 * cached presentation entries by key prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Localization;
using Nop.Services.Blogs;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Services;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using Nop.Web.Framework.Menu;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Controllers
{
    /// <summary>
    /// Every action here is gated by this attribute, keyed on the same plugin system name that the
    /// controller checks in the active widget list.
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RichBlog", false)]
    public class RichBlogAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly ILocalizationService _localizationService;
        private readonly ISettingService _settingService;
        private readonly IBlogService _blogService;
        private readonly IWorkContext _workContext;
        private readonly IRichBlogPostService _richBlogPostService;
        /// <summary>
        /// Used two ways: to index one saved post in RichBlogTab, and to rebuild the whole index in
        /// Reindex.
        /// </summary>
        private readonly ILuceneIndexHelper _luceneIndexHelper;
        /// <summary>
        /// Supplies the widget zone names for each dropdown, looked up by a plugin name, a list key
        /// and the store scope.
        /// </summary>
        private readonly IInstallHelper _installHelper;
        /// <summary>
        /// The injected settings object is read to decide whether the plugin shows as enabled, and
        /// the POST action changes its list and saves it.
        /// </summary>
        private readonly WidgetSettings _widgetSettings;
        private readonly ILanguageService _languageService;

        #endregion

        #region Ctor

        /// <summary>
        /// StoreContext and StaticCacheManager, used below, are not injected here and come from the
        /// base controller.
        /// </summary>
        public RichBlogAdminController(ISettingService settingService,
            ILocalizationService localizationService,
            IWorkContext workContext,
            WidgetSettings widgetSettings,
            IBlogService blogService,
            IRichBlogPostService richBlogPostService,
            ILuceneIndexHelper luceneIndexHelper,
            IInstallHelper installHelper,
            ILanguageService languageService)
        {
            _luceneIndexHelper = luceneIndexHelper;
            _settingService = settingService;
            _localizationService = localizationService;
            _workContext = workContext;
            _widgetSettings = widgetSettings;
            _blogService = blogService;
            _installHelper = installHelper;
            _richBlogPostService = richBlogPostService;
            _languageService = languageService; 
        }

        #endregion

        #region Methods

        public async Task<ActionResult> Settings()
        {
            // A scope of 0 is the shared configuration for all stores, and a positive value is a
            // store id; the load, the override flags and the dropdowns all use this value.
            var storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();

            var richBlogSettings = await _settingService.LoadSettingAsync<RichBlogSettings>(storeScope);
            var model = richBlogSettings.ToModel();
            // The checkbox is ticked only when both the saved flag is true and the plugin's system
            // name is in the active widget list. For example, a saved Enabled=true with the plugin
            // missing from that list shows as unticked.
            model.Enabled = model.Enabled && _widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.RichBlog");
            // Each dropdown starts with a "None" entry valued "0", followed by the zone names the
            // install helper returns for this scope.
            model.AvailableHomePageWidgetZones = await GetSupportedWidgetZonesForHomePageAsync(storeScope);
            model.AvailableBlogCategoryNavigationWidgetZones = await GetSupportedWidgetZonesForBlogCategoryNavigationAsync(storeScope);
            model.AvailableBlogListImageWidgetZones = await GetSupportedWidgetZonesForBlogListImageAsync(storeScope);
            model.AvailableBlogDetailsImageWidgetZones = await GetSupportedWidgetZonesForBlogDetailsImageAsync(storeScope);
            model.AvailableBlogDetailsPrevNextWidgetZones = await GetSupportedWidgetZonesForBlogDetailsPrevNextAsync(storeScope);
            model.AvailableBlogSearchWidgetZones = await GetSupportedWidgetZonesForBlogSearchAsync(storeScope);
            model.ActiveStoreScopeConfiguration = storeScope;

            // Override flags only mean something for a single store, so with scope 0 they keep
            // their default false.
            if (storeScope > 0)
            {
                var storeScopeSetting = new StoreScopeSettingsHelper<RichBlogSettings>(richBlogSettings, storeScope, _settingService);

                // Each flag reports whether a store-specific value is stored for that property,
                // which drives the override checkbox beside the field.
                model.Enabled_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.Enabled);
                model.NumberOfBlogPostsToShow_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.NumberOfBlogPostsToShow);
                model.ShowPrevNextNavigation_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowPrevNextNavigation);
                model.NumberOfCharactersInBlogPostPreviewOnHomePage_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.NumberOfCharactersInBlogPostPreviewOnHomePage);
                model.NumberOfCharactersInBlogPostPreviewOnBlogListPage_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.NumberOfCharactersInBlogPostPreviewOnBlogListPage);
                model.ShowImageOnBlogPostPage_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowImageOnBlogPostPage);
                model.HomePageWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.HomePageWidgetZone);
                model.HomePageImageSize_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.HomePageImageSize);
                model.BlogListImageWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogListImageWidgetZone);
                model.BlogCategoryNavigationWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogCategoryNavigationWidgetZone);
                model.BlogDetailsImageWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogDetailsImageWidgetZone);
                model.BlogDetailsPrevNextWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogDetailsPrevNextWidgetZone);
                model.BlogDetailsImageSize_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogDetailsImageSize);
                model.BlogSearchWidgetZone_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.BlogSearchWidgetZone);
                model.ShowFacebookShare_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowFacebookShare);
                model.ShowTwitterShare_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowTwitterShare);
                model.ShowPinterestShare_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowPinterestShare);
                model.ExcludedTags_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ExcludedTags);
                model.ShowLinkedInShare_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowLinkedInShare);
                model.DisableLuceneSearch_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.DisableLuceneSearch);
                model.NumberOfResultsInDropdown_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.NumberOfResultsInDropdown);
                model.ResultsPageNumberOfItemsPerPage_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ResultsPageNumberOfItemsPerPage);
                model.HighlightedTextChunkLength_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.HighlightedTextChunkLength);
            }

            model.IsTrialVersion = false;

            // The view name is given explicitly, so the GET and POST actions render the same
            // Settings view.
            return View("Settings", model);
        }

        [HttpPost]
        public async Task<ActionResult> Settings(RichBlogSettingsModel model)
        {
            // Invalid input is not shown back to the user: the redirect reloads the form from the
            // stored settings and the posted values are dropped.
            if (!ModelState.IsValid)
            {
                return RedirectToAction("Settings");
            }

            // Make sure that the plugin is installed and enabled.
            if (model.Enabled && !_widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.RichBlog"))
            {
                // Only adding happens here. Unticking Enabled leaves the name in the list and
                // saves Enabled=false in the plugin settings, which the GET action combines with
                // this list.
                _widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.RichBlog");
                await _settingService.SaveSettingAsync(_widgetSettings);
            }

            var storeScope = await StoreContext.GetActiveStoreScopeConfigurationAsync();
            // A new settings object is built from the posted model, so every property saved below
            // takes its value from the form.
            var settings = model.ToEntity();

            // The helper is bound to this new object and to the scope read just above, so each
            // save below writes the posted value for that scope.
            var storeScopeSetting = new StoreScopeSettingsHelper<RichBlogSettings>(settings, storeScope, _settingService);

            // Each call pairs a property selector with its override checkbox, so the helper can
            // decide per property how to store it for the active scope. A setting left out of this
            // sequence would not be saved.
            await storeScopeSetting.SaveStoreSettingAsync(model.Enabled_OverrideForStore, x => x.Enabled);
            await storeScopeSetting.SaveStoreSettingAsync(model.NumberOfBlogPostsToShow_OverrideForStore, x => x.NumberOfBlogPostsToShow);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowPrevNextNavigation_OverrideForStore, x => x.ShowPrevNextNavigation);
            await storeScopeSetting.SaveStoreSettingAsync(model.NumberOfCharactersInBlogPostPreviewOnHomePage_OverrideForStore, x => x.NumberOfCharactersInBlogPostPreviewOnHomePage);
            await storeScopeSetting.SaveStoreSettingAsync(model.NumberOfCharactersInBlogPostPreviewOnBlogListPage_OverrideForStore, x => x.NumberOfCharactersInBlogPostPreviewOnBlogListPage);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowImageOnBlogPostPage_OverrideForStore, x => x.ShowImageOnBlogPostPage);
            await storeScopeSetting.SaveStoreSettingAsync(model.HomePageWidgetZone_OverrideForStore, x => x.HomePageWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.HomePageImageSize_OverrideForStore, x => x.HomePageImageSize);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogListImageWidgetZone_OverrideForStore, x => x.BlogListImageWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogCategoryNavigationWidgetZone_OverrideForStore, x => x.BlogCategoryNavigationWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogDetailsImageWidgetZone_OverrideForStore, x => x.BlogDetailsImageWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogDetailsPrevNextWidgetZone_OverrideForStore, x => x.BlogDetailsPrevNextWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogDetailsImageSize_OverrideForStore, x => x.BlogDetailsImageSize);
            await storeScopeSetting.SaveStoreSettingAsync(model.BlogSearchWidgetZone_OverrideForStore, x => x.BlogSearchWidgetZone);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowFacebookShare_OverrideForStore, x => x.ShowFacebookShare);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowTwitterShare_OverrideForStore, x => x.ShowTwitterShare);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowPinterestShare_OverrideForStore, x => x.ShowPinterestShare);
            await storeScopeSetting.SaveStoreSettingAsync(model.ExcludedTags_OverrideForStore, x => x.ExcludedTags);
            await storeScopeSetting.SaveStoreSettingAsync(model.ShowLinkedInShare_OverrideForStore, x => x.ShowLinkedInShare);
            await storeScopeSetting.SaveStoreSettingAsync(model.DisableLuceneSearch_OverrideForStore, x => x.DisableLuceneSearch);
            await storeScopeSetting.SaveStoreSettingAsync(model.NumberOfResultsInDropdown_OverrideForStore, x => x.NumberOfResultsInDropdown);
            await storeScopeSetting.SaveStoreSettingAsync(model.ResultsPageNumberOfItemsPerPage_OverrideForStore, x => x.ResultsPageNumberOfItemsPerPage);
            await storeScopeSetting.SaveStoreSettingAsync(model.HighlightedTextChunkLength_OverrideForStore, x => x.HighlightedTextChunkLength);

            // Runs after all the saves, so the next settings load (including the GET this action
            // redirects to) reads the new values and not cached ones.
            await _settingService.ClearCacheAsync();

            SuccessNotification(await _localizationService.GetResourceAsync("Admin.Configuration.Updated"));

            // Redirecting instead of returning the view means a browser refresh does not resend
            // the form.
            return RedirectToAction("Settings");
        }

        /// <summary>
        /// Called from the blog post edit form with an antiforgery token. It returns no body, so
        /// the caller only sees the status code.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task RichBlogTab(RichBlogPostModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("The passed Rich Blog Model is NULL.");
            }

            // A blog post has at most one rich record, found by the blog post id; a missing record
            // means this post has never been saved through the tab.
            var richBlogPost = await _richBlogPostService.GetRichBlogPostByBlogPostIdAsync(model.BlogPostId);

            if (richBlogPost == null)
            {
                // The assignment inside the call keeps the new entity in richBlogPost, so the
                // indexing step below works the same way for inserted and updated records.
                await this._richBlogPostService.InsertRichBlogPostAsync(richBlogPost = model.ToEntity());
            }
            else
            {
                // On update only the two picture ids are copied, so any other values in the posted
                // model are ignored for an existing record.
                richBlogPost.HomePagePictureId = model.HomePagePictureId;
                richBlogPost.PictureId = model.PictureId;

                await this._richBlogPostService.UpdateRichBlogPostAsync(richBlogPost);
            }

            // Indexing runs after the database write in both branches, so search results reflect
            // the pictures just saved.
            await this._luceneIndexHelper.IndexBlogPostWithLuceneAsync(richBlogPost);

            // Removes every cache entry whose key starts with this prefix, so public blog pages
            // built from older data are rebuilt on their next request.
            await StaticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        /// <summary>
        /// Returns grid data for the posts of one category, built by PrepareListModelAsync.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> List(int categoryId, BlogPostSearchModel searchModel)
        {
            var model = await this.PrepareListModelAsync(categoryId, searchModel);
            return Json(model);
        }

        [NonAction]
        private async Task<BlogPostListModel> PrepareListModelAsync(int categoryId, BlogPostSearchModel searchModel)
        {
            // All posts of the category are loaded at once, and paging happens in memory further
            // down.
            var posts = await _richBlogPostService.GetBlogPostsByCategoryIdAsync(categoryId);

            // SelectAwait comes from System.Linq.Async and awaits one language lookup per post;
            // the ?. leaves LanguageName null when no language matches the post's LanguageId.
            var items = await posts.SelectAwait(async (x) => 
            {
                var model = x.ToModel<BlogPostModel>();
                model.LanguageName = (await _languageService.GetLanguageByIdAsync(x.LanguageId))?.Name;

                return model;
            }).ToListAsync();

            // The grid's page number starts at 1 and PagedList's index starts at 0, hence the
            // minus one. For example, Page=2 and PageSize=10 gives index 1, which holds items 10
            // to 19 of the list.
            var pagedList = new PagedList<BlogPostModel>(items, searchModel.Page - 1, searchModel.PageSize);

            // The grid model gets its rows from the page built above, so no further query runs
            // here.
            return new BlogPostListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);
        }

        #region Supported widget zones

        /// <summary>
        /// Gets the supported widget zones for home page.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForHomePageAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            // Value "0" marks "no zone selected", and every dropdown below uses this same entry
            // and resource text.
            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // The second argument picks which zone list the helper returns. Each name is used as
            // both text and value, so the saved setting holds the zone name itself.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_HomePage",
                storeScope)).ToList();

            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }

        /// <summary>
        /// Gets the supported widget zones for blog category navigation.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForBlogCategoryNavigationAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            // Same shape as the home page list, with the category navigation's "None" entry and
            // zone list.
            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // Reads the zone list stored under the category-navigation key for this scope.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_BlogCategoryNavigation",
                storeScope)).ToList();

            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }

        /// <summary>
        /// Gets the supported widget zones for blog list image.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForBlogListImageAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // Reads the zone list for the image on the blog list page.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_BlogListPageBlogImage",
                storeScope)).ToList();

            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }

        /// <summary>
        /// Gets the supported widget zones for blog details image.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForBlogDetailsImageAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // Reads the zone list for the image on the blog details page.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_BlogDetailsPageImage",
                storeScope)).ToList();

            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }

        /// <summary>
        /// Gets the supported widget zones for blog details prev next.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForBlogDetailsPrevNextAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // Reads the zone list for the previous and next links on the blog details page.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_BlogDetailsPagePrevNext",
                storeScope)).ToList();

            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }

        /// <summary>
        /// Gets the supported widget zones for blog search.
        /// </summary>
        /// <param name="storeScope">The store scope.</param>
        /// <returns>List select list items.</returns>
        [NonAction]
        private async Task<IList<SelectListItem>> GetSupportedWidgetZonesForBlogSearchAsync(int storeScope)
        {
            var items = new List<SelectListItem>();

            items.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone.None"), Value = "0" });

            // Reads the zone list for the blog search box.
            var widgets = (await _installHelper.GetSupportedWidgetZonesAsync(
                "ObneRia.Nop.Plugins.RichBlog",
                "SupportedWidgetZones_BlogSearch",
                storeScope)).ToList();

            // Zone names are added in the order the helper returns them, after the "None" entry.
            foreach (var x in widgets)
            {
                items.Add(new SelectListItem
                {
                    Text = x,
                    Value = x
                });
            }

            return items;
        }
        #endregion

        /// <summary>
        /// Rebuilds the whole Lucene index, not just one post as RichBlogTab does.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Reindex()
        {
            await this._luceneIndexHelper.ReindexAsync();

            // The empty body is enough, since the caller only needs to know whether the request
            // succeeded.
            return Content(string.Empty);
        }

        #endregion
    }
}
