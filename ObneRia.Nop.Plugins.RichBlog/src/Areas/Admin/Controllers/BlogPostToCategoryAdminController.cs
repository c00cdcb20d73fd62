/*
 * Serves the admin popup and grid actions that attach existing blog posts to a rich blog category
 * and detach them again. The GET AvailableBlogPosts action renders the popup for one category.
 * ListPosts returns the grid data for picking posts: it takes the category's language and the
 * posted store and title filters, and pages the result in PreparePostsGridModel. The POST
 * AvailableBlogPosts action receives the checked post ids, inserts only the mappings that are
 * missing, and redirects back to the GET with RefreshPage set. Delete removes one post-category
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Blogs;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Controllers
{
    /// <summary>
    /// Every action here runs only for users that the plugin-management authorization attribute
    /// admits for this plugin's system name.
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RichBlog", false)]
    public class BlogPostToCategoryAdminController : BasenorveRiaAdminController
    {
        /// <summary>
        /// Supplies the store select list that the popup model offers as its store filter.
        /// </summary>
        private readonly ISearchModelHelper _collections;
        private readonly IBlogService _blogService;
        private readonly IRichBlogPostCategoryMappingService _blogPostCategoryMappingService;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IRichBlogCategoryService _richBlogCategoryService;

        public BlogPostToCategoryAdminController(
            ISearchModelHelper collections, 
            IBlogService blogService,
            IRichBlogPostCategoryMappingService blogPostCategoryMappingService,
            IRichBlogPostService richBlogPostService,
            IRichBlogCategoryService richBlogCategoryService)
        {
            _collections = collections;
            _blogService = blogService;
            _blogPostCategoryMappingService = blogPostCategoryMappingService;
            _richBlogPostService = richBlogPostService;
            _richBlogCategoryService = richBlogCategoryService;
        }

        /// <summary>
        /// Opens the popup for one category. The model carries the category id for the later save
        /// and the store list for filtering, and refreshBtnId and refreshPage reach the view
        /// through ViewBag, so the redirect after a save can hand the view a button id and a
        /// refresh flag.
        /// </summary>
        public async Task<ActionResult> AvailableBlogPosts(int categoryId, string refreshBtnId = null, bool refreshPage = false)
        {
            var model = new AddPostModel
            {
                CategoryId = categoryId,
                AvailableStores = await _collections.PrepareAvailableStoresAsync()
            };

            ViewBag.RefreshPage = refreshPage;
            ViewBag.btnId = refreshBtnId;

            return View("~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogCategoryAdmin/BlogPostAddPopup.cshtml", model);
        }

        /// <summary>
        /// Chosen only when the posted form carries a "save" value, so other submits of the same
        /// form create no mappings.
        /// </summary>
        [HttpPost]
        [FormValueRequired("save")]
        public async Task<ActionResult> AvailableBlogPosts(AddPostModel model, string refreshBtnId = null)
        {
            // With nothing checked, the list can bind as null; the loop is then skipped and only
            // the redirect runs.
            if (model.SelectedPostIds != null)
            {
                foreach (var id in model.SelectedPostIds)
                {
                    var blogPost = await _blogService.GetBlogPostByIdAsync(id);                    
                    // Ids that match no blog post are skipped without an error.
                    if (blogPost != null)
                    {
                        // A pair that already exists is not inserted again. For example, with ids
                        // [4, 7] where 4 is already mapped, only (category, 7) is inserted, so
                        // re-saving leaves one mapping per post.
                        if (!await _blogPostCategoryMappingService.MappingExistsAsync(id, model.CategoryId))
                        {
                            await _blogPostCategoryMappingService.InsertAsync(new RichBlogPostCategoryMapping
                            {
                                CategoryId = model.CategoryId,
                                BlogPostId = id
                            });
                        }
                    }
                }
            }

            // Redirect-after-post back to the GET action with the same category, RefreshPage true
            // and the button id, so reloading the result page does not repost the selection.
            return RedirectToAction(nameof(AvailableBlogPosts), new
            {
                model.CategoryId,
                RefreshPage = true,
                refreshBtnId = refreshBtnId
            });
        }

        /// <summary>
        /// The category fixes the language, the posted AddPostModel supplies the store and title
        /// filters, and searchModel supplies the page and page size.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> ListPosts(AddPostModel model, RichBlogPostSearchModel searchModel, int categoryId = 0)
        {
            var list = new RichBlogPostListModel();
            var category = await _richBlogCategoryService.GetCategoryByIdAsync(categoryId);
            // An empty title lists every post for that store and language through the core blog
            // service; any text goes to the plugin's title search instead.
            if (string.IsNullOrEmpty(model.SearchPostTitle))
            {
                list = await PrepareBlogPostListModelAsync(category.LanguageId, model.SearchStoreId, searchModel);             
            }
            else
            {
                list = await SearchPostsAsync(model.SearchPostTitle, category.LanguageId, model.SearchStoreId, searchModel);
            }

            return Json(list);
        }

        /// <summary>
        /// Removes the pairing of post id from category categoryId; note that GetMappingAsync takes
        /// the category id first. A missing mapping is not an error, since the same empty JSON
        /// comes back either way.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Delete(int id, int categoryId)
        {
            var blogPostCategoryMapping = await _blogPostCategoryMappingService.GetMappingAsync(categoryId, id);
            if (blogPostCategoryMapping != null)
            {
                await _blogPostCategoryMappingService.DeleteAsync(blogPostCategoryMapping);
            }

            return EmptyJson;
        }

        private async Task<RichBlogPostListModel> PrepareBlogPostListModelAsync(
            int languageId,
            int storeId, 
            RichBlogPostSearchModel searchModel)
        {
            // Loads all posts for the store and language and converts each one to the admin
            // BlogPostModel; paging then happens in memory.
            var blogPosts = (await _blogService.GetAllBlogPostsAsync(
                storeId: storeId, 
                languageId: languageId))
                    .Select(x => x.ToModel<BlogPostModel>()).ToList();
       
            return PreparePostsGridModel(blogPosts, searchModel);
        }

        private async Task<RichBlogPostListModel> SearchPostsAsync(
            string postTitle,
            int languageId, 
            int storeId,
            RichBlogPostSearchModel searchModel)
        {
            // Same shape as the full listing, but the post set comes from the plugin's title
            // search.
            var blogPosts = (await _richBlogPostService.SearchPostsAsync(postTitle, languageId, storeId))
                .Select(x => x.ToModel<BlogPostModel>()).ToList(); 

            return PreparePostsGridModel(blogPosts, searchModel);
        }

        private RichBlogPostListModel PreparePostsGridModel(
            List<BlogPostModel> postModels,
            RichBlogPostSearchModel searchModel)
        {
            // searchModel.Page is 1-based and PagedList takes a 0-based index, hence Page - 1.
            // With 25 posts, Page 3 and PageSize 10, the index is 2 and the page holds posts 21 to
            // 25.
            var postModelsList = new PagedList<BlogPostModel>(postModels, searchModel.Page - 1, searchModel.PageSize);

            // The already paged list serves as the grid's row source, together with the search
            // model's paging values.
            return new RichBlogPostListModel().PrepareToGrid(searchModel, postModelsList,
                () => postModelsList);
        }
    }
}
