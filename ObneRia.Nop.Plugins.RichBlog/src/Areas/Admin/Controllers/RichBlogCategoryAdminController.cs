/*
 * Admin controller for RichBlog categories that covers listing, creating, editing and deleting.
 * Create and edit both validate the SEO name through the URL record service, then save the entity,
 * then store the slug under the model's language. Deletion removes every post-category mapping for
 * the category before the category itself. The List endpoint returns grid JSON, limited to one
 * post's categories when a post id is given, with each row's language name filled in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Services.Blogs;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Controllers
{
    /// <summary>
    /// The class-level attribute applies to every action here, and List additionally checks the
    /// ManageBlog permission itself.
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.RichBlog", false)]
    public class RichBlogCategoryAdminController : BasenorveRiaAdminController
    {
        private readonly IRichBlogCategoryService _richBlogCategoryService;
        private readonly IRichBlogPostCategoryMappingService _richBlogPostCategoryMappingService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly ILocalizationService _localizationService;
        private readonly ILanguageService _languageService;
        private readonly IPermissionService _permissionService;

        public RichBlogCategoryAdminController(IRichBlogCategoryService richBlogCategoryService,
            IUrlRecordService urlRecordService,
            ILocalizationService localizationService,
            IRichBlogPostCategoryMappingService richBlogPostCategoryMappingService,
            ILanguageService languageService,
            IPermissionService permissionService)
        {
            this._richBlogCategoryService = richBlogCategoryService;
            this._urlRecordService = urlRecordService;
            this._localizationService = localizationService;
            this._richBlogPostCategoryMappingService = richBlogPostCategoryMappingService;
            this._languageService = languageService;
            this._permissionService = permissionService;
        }

        public ActionResult ManageRichBlogCategories()
        {
            return View("List");
        }

        /// <summary>
        /// The GET create form starts from an empty model and loads all languages, hidden ones
        /// included, into ViewBag for the view.
        /// </summary>
        public async Task<ActionResult> Create()
        {
            var model = new RichBlogCategoryAdminModel();

            model.IsTrialVersion = false;
            ViewBag.AllLanguages = await this._languageService.GetAllLanguagesAsync(true);

            return View("Create", model);
        }

        /// <summary>
        /// ParameterBasedOnFormName sets continueEditing to true when the posted form contains the
        /// save-continue button, which chooses between reopening the editor and returning to the
        /// list.
        /// </summary>
        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Create(RichBlogCategoryAdminModel model, bool continueEditing)
        {
            if (ModelState.IsValid)
            {
                model.IsTrialVersion = false;
                var richBlogCategoryEntity = model.ToEntity();

                // The validated SEO name is derived from SEName, or from Name when needed, and is
                // written back to the model and copied onto the entity before the insert, so both
                // hold the same value.
                model.SEName = await this._urlRecordService.ValidateSeNameAsync(richBlogCategoryEntity, model.SEName, model.Name, true);
                richBlogCategoryEntity.SEName = model.SEName;
                await this._richBlogCategoryService.InsertCategoryAsync(richBlogCategoryEntity);

                // The slug is saved only after the insert, because the URL record refers to the
                // entity and needs its database id.
                await this._urlRecordService.SaveSlugAsync(richBlogCategoryEntity, model.SEName, model.LanguageId);

                var successfullyCreatedCategoryLocale = await this._localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Category.SuccessfullyCreated");
                this.SuccessNotification(successfullyCreatedCategoryLocale);

                // With continueEditing, the editor reopens on the new category's id, otherwise the
                // user returns to the category list.
                return continueEditing ? RedirectToAction("Edit", "RichBlogCategoryAdmin", new { categoryId = richBlogCategoryEntity.Id }) : 
                    RedirectToAction("ManageRichBlogCategories", "RichBlogCategoryAdmin");
            }

            return View("Create", model);
        }

        [HttpPost]
        public async Task<ActionResult> List(RelatedBlogPostsSearchModel searchModel, int postId = 0)
        {
            // Failing ManageBlog returns the DataTables access-denied JSON, which suits the grid's
            // data request better than a redirect.
            if (!await this._permissionService.AuthorizeAsync(StandardPermissionProvider.ManageBlog))
            {
                return await AccessDeniedDataTablesJson();
            }

            var model = await this.PrepareListModelAsync(postId, searchModel);

            return Json(model);
        }

        [HttpGet]
        public async Task<ActionResult> Edit(int categoryId)
        {
            var category = await this._richBlogCategoryService.GetCategoryByIdAsync(categoryId);
            // Loads the category's current store mappings into the model's store mapping section
            // before the form is shown.
            if (category == null)
            {
                // An unknown id leads back to the category list page rather than an error page.
                return RedirectToAction("ManageRichBlogCategories");
            }

            var categoryModel = category.ToModel();
            categoryModel.IsTrialVersion = false;

            await PrepareStoresMappingModelAsync(categoryModel.StoreMappingModel, category, false);
            ViewBag.AllLanguages = await this._languageService.GetAllLanguagesAsync(true);

            return View("Edit", categoryModel);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Edit(RichBlogCategoryAdminModel model, bool continueEditing)
        {
            if (ModelState.IsValid)
            {
                // The posted id must still match an existing category. Unlike the GET action,
                // which redirects, a missing category here throws.
                var category = await this._richBlogCategoryService.GetCategoryByIdAsync(model.Id);

                if (category == null)
                {
                    throw new System.ArgumentException("No Category found with the specified id");
                }

                // The SEO name is validated against the stored entity before the posted values are
                // copied onto it, and it is then set on the entity again.
                model.SEName = await this._urlRecordService.ValidateSeNameAsync(category, model.SEName, model.Name, true);
                category = model.ToEntity(category);
                category.SEName = model.SEName;

                // Store mappings are saved first, then the category is updated, then the slug is
                // saved for the model's language.
                await this.SaveStoreMappingsAsync(category, model.StoreMappingModel);
                await this._richBlogCategoryService.UpdateCategoryAsync(category);

                await this._urlRecordService.SaveSlugAsync(category, model.SEName, model.LanguageId);

                var successfullyEditedCategoryLocale = await this._localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Category.SuccessfullyEdited");
                this.SuccessNotification(successfullyEditedCategoryLocale);

                return continueEditing ? RedirectToAction("Edit", "RichBlogCategoryAdmin", new { categoryId = category.Id }) : 
                    RedirectToAction("ManageRichBlogCategories", "RichBlogCategoryAdmin");
            }

            return View("Edit", model);
        }

        [HttpPost]
        public async Task<IActionResult> DeleteBlogCategory(int id)
        {
            // Performs the same deletion as Delete but answers with empty JSON instead of a
            // redirect.
            await DeleteConfirmed(id);
            
            return this.EmptyJson;
        }

        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {
            await DeleteConfirmed(id);
            
            return RedirectToAction("ManageRichBlogCategories","RichBlogCategoryAdmin");
        }

        /// <summary>
        /// NonAction keeps this public helper from being routed as an action of its own.
        /// </summary>
        [NonAction]
        public async Task DeleteConfirmed(int categoryId)
        {
            var category = await this._richBlogCategoryService.GetCategoryByIdAsync(categoryId);

            // Mappings are deleted one at a time before the category, so no post stays linked to a
            // removed category.
            var mappings = await this._richBlogPostCategoryMappingService.GetMappingsForCategoryAsync(categoryId);
            foreach (var mapping in mappings)
            {
                await this._richBlogPostCategoryMappingService.DeleteAsync(mapping);
            }

            await this._richBlogCategoryService.DeleteCategoryAsync(category);
            var successfulyDeletedMessage = await this._localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.SuccessfullyDeleted");
            this.SuccessNotification(successfulyDeletedMessage);
        }

        private async Task<RichBlogCategoryListModel> PrepareListModelAsync(int postId, RelatedBlogPostsSearchModel searchModel)
        {
            IList<RichBlogCategoryAdminModel> categories = new List<RichBlogCategoryAdminModel>();

            // A positive postId limits the list to that post's categories, while 0 or a negative
            // value lists every category.
            if (postId > 0)
            {
                categories = (await this._richBlogCategoryService.GetAllCategoriesForPostAsync(postId))
                    .Select(x => x.ToModel()).ToList();
            }
            else
            {
                categories = (await this._richBlogCategoryService.GetAllCategoriesAsync())
                    .Select(x => x.ToModel()).ToList();
            }

            // Each row's LanguageName is looked up from its LanguageId and stays an empty string
            // when no language matches.
            categories = await categories.SelectAwait(async categoryModel =>
            {
                var language = await this._languageService.GetLanguageByIdAsync(categoryModel.LanguageId);
                categoryModel.LanguageName = string.Empty;

                if (language != null)
                {
                    categoryModel.LanguageName = language.Name;
                }

                return categoryModel;
            }).ToListAsync();

            // Paging happens in memory over the full list. Page is one-based, so Page 1 with
            // PageSize 10 becomes index 0 and covers rows 1 to 10, and Page 3 becomes index 2 and
            // covers rows 21 to 30.
            var pagedList = new PagedList<RichBlogCategoryAdminModel>(categories, searchModel.Page - 1, searchModel.PageSize);

            // PrepareToGrid wraps the page with the search model's paging data for the grid
            // response. The lambda simply returns the page built above.
            return new RichBlogCategoryListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);
        }
    }
}
