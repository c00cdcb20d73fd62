/*
 * Lets an admin attach blog categories to a blog post through a popup and detach them again. The
 * GET AvailableCategories action renders the popup with the post id and the store list. The grid
 * inside the popup posts to ListCategories, which either lists every category of a store or
 * searches them by name, then pages the result in memory through PrepareCategoryGridModel. Saving
 * posts the chosen ids back to AvailableCategories, which inserts only the missing mappings and
 * redirects to the GET action with refreshPage set. Delete removes one post–category mapping by
 * its two ids.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Controllers
{
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RichBlog", false)]
    public class CategoriesToBlogPostsAdminController : BasenorveRiaAdminController
    {
        /// <summary>
        /// Supplies the store list shown in the popup's store filter.
        /// </summary>
        private readonly ISearchModelHelper _collections;
        private readonly IRichBlogPostCategoryMappingService _blogPostCategoryMappingService;
        private readonly IRichBlogCategoryService _richBlogCategoryService;

        public CategoriesToBlogPostsAdminController(
            ISearchModelHelper collections,
            IRichBlogPostCategoryMappingService blogPostCategoryMappingService,
            IRichBlogCategoryService richBlogCategoryService
            )
        {
            _collections = collections;
            _blogPostCategoryMappingService = blogPostCategoryMappingService;
            _richBlogCategoryService = richBlogCategoryService;
        }

        public async Task<ActionResult> AvailableCategories(int postId, string refreshBtnId = null, bool refreshPage = false)
        {
            var model = new AddCategoryModel()
            {
                PostId = postId,
                AvailableStores = await _collections.PrepareAvailableStoresAsync()
            };

            // Both values are only carried through to the popup view; the POST action sets
            // refreshPage to true after a save.
            ViewBag.RefreshPage = refreshPage;
            ViewBag.btnId = refreshBtnId;

            return View("~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogCategoryAdmin/CategoryAddPopup.cshtml", model);
        }

        [HttpPost]
        [FormValueRequired("save")]
        public async Task<ActionResult> AvailableCategories(AddCategoryModel model, string refreshBtnId = null)
        {
            // A null id list means nothing was selected, and the action still redirects.
            if (model.SelectedCategoryIds != null)
            {
                foreach (var id in model.SelectedCategoryIds)
                {
                    // Ids that match no category are skipped. The existing mapping is checked
                    // first, so re-saving or repeating an id adds no duplicate row.
                    var category = await _richBlogCategoryService.GetCategoryByIdAsync(id);

                    if (category != null)
                    {
                        var exists = await _blogPostCategoryMappingService.MappingExistsAsync(model.PostId, id);

                        if (exists == false)
                        {
                            await _blogPostCategoryMappingService.InsertAsync(new RichBlogPostCategoryMapping
                            {
                                CategoryId = id,
                                BlogPostId = model.PostId
                            });
                        }
                    }
                }
            }

            // Redirecting to the GET action instead of rendering keeps a browser reload from
            // resubmitting the form; refreshPage=true and the button id reach the view through
            // ViewBag.
            return RedirectToAction("AvailableCategories", new
            {
                postId = model.PostId,
                refreshPage = true,
                refreshBtnId = refreshBtnId
            });
        }

        [HttpPost]
        public async Task<JsonResult> ListCategories(AddCategoryModel model, RichBlogCategorySearchModel searchModel)
        {
            var gridModel = new RichBlogCategoryListModel();

            // A null or empty name lists all categories of SearchStoreId, and any text switches to
            // the name search in that store; both paths end in the same grid paging.
            if (string.IsNullOrEmpty(model.SearchCategoryName))
            {
                gridModel = await PrepareCategoryListModelAsync(model.SearchStoreId, searchModel);
            }
            else
            {
                gridModel = await SearchCategoriesAsync(model.SearchCategoryName, model.SearchStoreId, searchModel);
            }

            return Json(gridModel);
        }

        [HttpPost]
        public async Task<JsonResult> Delete(int id, int postId)
        {
            // A missing mapping is ignored, so deleting twice returns the same empty JSON result.
            var postCategory = await _blogPostCategoryMappingService.GetMappingAsync(id, postId);

            if (postCategory != null)
            {
                await _blogPostCategoryMappingService.DeleteAsync(postCategory);
            }

            return EmptyJson;
        }

        private async Task<RichBlogCategoryListModel> SearchCategoriesAsync(string categoryName, int storeId, RichBlogCategorySearchModel searchModel)
        {
            var categories = await _richBlogCategoryService.SearchCategoriesAsync(categoryName, storeId);
            var categoryModels = categories.Select(c => c.ToModel()).ToList();

            return PrepareCategoryGridModel(categoryModels, searchModel);
        }

        private async Task<RichBlogCategoryListModel> PrepareCategoryListModelAsync(int storeId, RichBlogCategorySearchModel searchModel)
        {
            var categories = await _richBlogCategoryService.GetAllCategoriesAsync(storeId);
            var categoryModels = categories.Select(x => x.ToModel()).ToList();

            return PrepareCategoryGridModel(categoryModels, searchModel);
        }

        private RichBlogCategoryListModel PrepareCategoryGridModel(System.Collections.Generic.List<RichBlogCategoryAdminModel> categoryModels, RichBlogCategorySearchModel searchModel)
        {
            // Paging happens in memory on the full list. The grid's Page is 1-based and PagedList
            // takes a zero-based index, so Page 2 with PageSize 10 becomes index 1 and yields
            // items 11 to 20.
            var pagedList = new global::Nop.Core.PagedList<RichBlogCategoryAdminModel>(categoryModels, searchModel.Page - 1, searchModel.PageSize);

            // The callback only hands back the list already paged above.
            var gridModel = new RichBlogCategoryListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return gridModel;
        }
    }
}
