/*
 * Manages the related-post links of a blog post in the admin area. List, Edit and Delete work on
 * existing links: List pages one post's links for the grid, Edit changes a link's display order
 * and Delete removes it. The GET RelatedBlogPosts action opens a popup whose grid is filled by
 * RelatedBlogPostsPopupList, which loads candidate posts in the post's language, drops the post
 * itself and pages them in memory. Saving the popup posts the chosen ids to the POST
 * RelatedBlogPosts, which adds only new, valid links and redirects back to the popup. List and
 * Delete check the ManageBlog permission before doing anything.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Services.Blogs;
using Nop.Services.Security;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Controllers
{
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RichBlog", false)]
    public class RelatedBlogPostAdminController : BasenorveRiaAdminController
    {
        #region Properties

        private readonly IBlogService _blogService;
        private readonly IRelatedBlogPostService _relatedBlogPostsService;
        private readonly Helpers.ISearchModelHelper _collections;
        private readonly global::Nop.Services.Localization.ILanguageService _languageService;
        private readonly IPermissionService _permissionService;

        #endregion

        #region Ctor

        public RelatedBlogPostAdminController(IBlogService blogService,
            IRelatedBlogPostService relatedBlogPostsService,
            ISearchModelHelper collections,
            global::Nop.Services.Localization.ILanguageService languageService,
            IPermissionService permissionService
            )
        {
            _blogService = blogService;
            _relatedBlogPostsService = relatedBlogPostsService;
            _collections = collections;
            _languageService = languageService;
            _permissionService = permissionService;
        }

        #endregion

        #region Methods

        #region List

        [HttpPost]
        public async Task<ActionResult> List(RelatedBlogPostsSearchModel searchModel, int blogPostId)
        {
            // Without ManageBlog permission the grid gets the base controller's access-denied JSON
            // instead of data.
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageBlog))
            {
                return await base.AccessDeniedDataTablesJson();
            }

            var relatedBlogPosts = await _relatedBlogPostsService.GetAllRelatedBlogPostsAsync(blogPostId);
            // The whole link list is loaded and paged in memory. Page is 1-based and PagedList
            // takes a zero-based index, so Page 3 with PageSize 5 gives index 2, the 11th to 15th
            // links.
            var pagedList = new global::Nop.Core.PagedList<RelatedBlogPostAdminModel>(relatedBlogPosts, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new RelatedPostsListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return Json(gridModel);
        }

        [HttpPost]
        public async Task<ActionResult> Edit(int id, int displayOrder)
        {

            // An unknown id changes nothing and still returns empty JSON; only DisplayOrder is
            // updated.
            var relatedBlogPost = await _relatedBlogPostsService.GetRelatedBlogPostMappingAsync(id);

            if (relatedBlogPost != null)
            {
                relatedBlogPost.DisplayOrder = displayOrder;
                await _relatedBlogPostsService.UpdateRelatedBlogPostAsync(relatedBlogPost);
            }

            return EmptyJson;
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageBlog))
            {
                return await base.AccessDeniedDataTablesJson();
            }

            // Unlike Edit, a missing link here throws an ArgumentException instead of returning
            // quietly.
            var relatedBlogPost = await _relatedBlogPostsService.GetRelatedBlogPostMappingAsync(id);
            if (relatedBlogPost == null)
                throw new System.ArgumentException("No relatedBlogPost found with the specified id");

            await _relatedBlogPostsService.DeleteRelatedBlogPostAsync(relatedBlogPost);

            return EmptyJson;
        }

        #endregion

        #region Mapping

        /// <summary>
        /// refreshPage and btnId are only carried to the popup view through ViewBag; the POST
        /// action sets refreshPage to true.
        /// </summary>
        public async Task<ActionResult> RelatedBlogPosts(int blogPostId, bool refreshPage = false, string btnId = null)
        {
            var model = new AddRelatedBlogPostModel()
            {
                BlogPostId = blogPostId,
                AvailableStores = await _collections.PrepareAvailableStoresAsync()
            };

            ViewBag.RefreshPage = refreshPage;
            ViewBag.btnId = btnId;

            return View("~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogAdmin/RelatedBlogAddPopup.cshtml", model);
        }

        [HttpPost]
        [FormValueRequired("save")]
        public async Task<ActionResult> RelatedBlogPosts(string btnId, AddRelatedBlogPostModel model)
        {
            if (model.SelectedBlogPostIds != null)
            {
                foreach (var id in model.SelectedBlogPostIds)
                {
                    // A post is never linked to itself, and ids of posts that are not found are
                    // skipped. An existing link for the same pair is not inserted again.
                    if (id != model.BlogPostId)
                    {
                        var blogPost = await _blogService.GetBlogPostByIdAsync(id);

                        if (blogPost != null)
                        {
                            var exists = await _relatedBlogPostsService.MappingsExistAsync(model.BlogPostId, id);

                            if (exists == false)
                            {
                                // Every new link starts with DisplayOrder 1, and Edit is where it
                                // changes afterwards.
                                await _relatedBlogPostsService.InsertRelatedBlogPostAsync(new Domain.RichBlogRelatedBlog()
                                {
                                    BlogPostId = model.BlogPostId,
                                    RelatedBlogPostId = id,
                                    DisplayOrder = 1
                                });
                            }
                        }
                    }
                }
            }

            // Redirecting to the GET action avoids a resubmit on reload and tells the popup view,
            // through refreshPage, that a save happened.
            return RedirectToAction("RelatedBlogPosts", new
            {
                blogPostId = model.BlogPostId,
                refreshPage = true,
                btnId = btnId
            });
        }

        [HttpPost]
        public async Task<ActionResult> RelatedBlogPostsPopupList(AddRelatedBlogPostModel addModel, RelatedBlogPostsSearchModel searchModel)
        {
            var blogPost = await _blogService.GetBlogPostByIdAsync(addModel.BlogPostId);

            // If the post isn't found, language 0 is passed on. The Where below then keeps every
            // post, since there is no post to exclude.
            var languageId = blogPost?.LanguageId ?? 0;

            IPagedList<BlogPost> blogPosts;

            // With no title and store 0, all posts of the language are loaded, hidden ones
            // included. Any filter switches to SearchBlogPostsAsync with page 0 and size
            // int.MaxValue, so the whole match set arrives as one page.
            if (string.IsNullOrEmpty(addModel.SearchBlogTitle) && addModel.SearchStoreId == 0)
            {
                blogPosts = await _blogService.GetAllBlogPostsAsync(showHidden: true, languageId: languageId);
            }
            else
            {
                blogPosts = await _blogService.SearchBlogPostsAsync(addModel.SearchBlogTitle, addModel.SearchStoreId, languageId, 0, int.MaxValue);
            }

            // The current post is removed before paging, so only candidates are counted. With 25
            // loaded posts including the current one, Page 3 of size 10 gives index 2 and returns
            // the last 4 of 24.
            var models = blogPosts.Select(x => x.ToModel<global::Nop.Web.Areas.Admin.Models.Blogs.BlogPostModel>())
                                     .Where(x => blogPost == null || x.Id != blogPost.Id)
                                     .ToList();

            var pagedList = new global::Nop.Core.PagedList<global::Nop.Web.Areas.Admin.Models.Blogs.BlogPostModel>(models, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new RelatedBlogPostsListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return Json(gridModel);
        }

        #endregion

        #endregion
    }
}
