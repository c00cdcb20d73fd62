/*
 * Admin endpoints for linking categories to an entity identified by an entity type and id, with
 * each link stored as a mapping of the Category mapping type. GridList reads the mappings, drops
 * any that point at deleted categories, and returns a paged grid of breadcrumbs. Update and Delete
 * change or remove one mapping by its id. The popup actions list all categories, flag those
 * already mapped, and insert a new mapping for each selected category that lacks one.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.CategoryMappings;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Extensions;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Mappings.Services;
using System.Linq;

namespace ObneRia.Nop.Mappings.Areas.Admin.Controllers
{
    public class CategoryMappingsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly IEntityMappingService _entityMappingService;
        private readonly ICategoryService _categoryService;
        private readonly ILocalizationService _localizationService;
        private readonly ICategoryModelFactory _categoryModelFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// The four services come in through the constructor. The class keeps no other state, so
        /// each action works only from its arguments and these services.
        /// </summary>
        public CategoryMappingsAdminController(IEntityMappingService entityMappingService,
            ICategoryService categoryService,
            ILocalizationService localizationService,
            ICategoryModelFactory categoryModelFactory)
        {
            _entityMappingService = entityMappingService;
            _categoryService = categoryService;
            _localizationService = localizationService;
            _categoryModelFactory = categoryModelFactory;
        }

        #endregion

        #region Actions

        [HttpPost]
        public ActionResult GridList(CategoryMappingSearchModel searchModel, int entityId, EntityType entityType)
        {
            // Every Category mapping for this entity is loaded here, with no paging. Paging
            // happens later in memory.
            var mappings = _entityMappingService.GetAllMappingsByEntityTypeEntityIdAndMappingType(entityType, entityId, MappingType.Category);

            var mappedCategoryIds = mappings.Select(x => x.MappedEntityId).ToArray();

            var mappedCategoryIdsCount = mappedCategoryIds.Count();

            // Only categories that still exist come back. For example, five mapped ids with four
            // categories returned means one category was deleted, so the count check below
            // differs.
            var availableCategories = _categoryService.GetCategoriesByIds(mappedCategoryIds);

            var availableCategoryIds = availableCategories.Select(x => x.Id);

            // If at lease 1 category has been deleted, remove any of the entity mappings that connect to this category
            if (mappedCategoryIdsCount != availableCategories.Count)
            {
                _entityMappingService.RemoveDeletedEntitiesFromEntityMappings(mappings, availableCategoryIds);

                // The filter drops mappings whose category was not found. Each mapping left over
                // then has a matching category for the breadcrumb lookup below.
                mappings = mappings.Where(m => availableCategoryIds.Contains(m.MappedEntityId));

                var totalMappingsCount = mappings.Count();
            }

            // Sorting by mapping Id gives a stable row order before the list is cut into pages.
            var mappingModels = mappings
                .OrderBy(x => x.Id)
                .ToList()
                .Select(x =>
                {
                    var usedCategory = availableCategories
                        .FirstOrDefault(p => p.Id == x.MappedEntityId);

                    return new CategoryMappingModel()
                    {
                        Id = x.Id,
                        CategoryId = x.MappedEntityId,
                        EntityId = entityId,
                        DisplayOrder = x.DisplayOrder,
                        CategoryName = _categoryService.GetFormattedBreadCrumb(usedCategory)
                    };
                })
                .ToList();

            // EntityType and EntityId are stored on the search model that is returned with the
            // grid.
            searchModel.CustomProperties.Add("EntityType", entityType);
            searchModel.CustomProperties.Add("EntityId", entityId);

            // The search model's Page starts at 1, but the PagedList index starts at 0, so page 1
            // becomes index 0. The PagedList then cuts the already-built list into one page of
            // PageSize rows.
            var pagedList = new PagedList<CategoryMappingModel>(mappingModels, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new CategoryMappingListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);

            return Json(gridModel);
        }

        [HttpPost]
        public ActionResult Update(CategoryMappingModel model)
        {
            // Only DisplayOrder is copied from the posted model. A null model or an unknown id
            // changes nothing and still returns an empty JSON result.
            if (model != null)
            {
                var entityMapping = _entityMappingService.GetEntityMappingById(model.Id);

                if (entityMapping != null)
                {
                    entityMapping.DisplayOrder = model.DisplayOrder;

                    _entityMappingService.UpdateEntityMapping(entityMapping);
                }
            }

            return Json(null);
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Id 0 returns at once, with no lookup. An id with no mapping behind it also just
            // returns.
            if (id == 0)
            {
                return EmptyJson;
            }

            var entityMapping = _entityMappingService.GetEntityMappingById(id);

            if (entityMapping != null)
            {
                _entityMappingService.DeleteEntityMapping(entityMapping);
            }

            return EmptyJson;
        }

        /// <summary>
        /// Builds the standard category search model and records the target entity on it for the
        /// popup view.
        /// </summary>
        public ActionResult CategoryAddPopup(int entityId, EntityType entityType)
        {
            var model = _categoryModelFactory.PrepareCategorySearchModel(new CategorySearchModel());

            model.CustomProperties.Add("EntityType", entityType);
            model.CustomProperties.Add("EntityId", entityId);

            return PartialView("CategoryAddPopup", model);
        }

        [HttpPost]
        [FormValueRequired("save")]
        public ActionResult CategoryAddPopup(string btnId, int[] selectedCategoryIds, CategoryMappingListModel model)
        {
            // Selected ids are read from the bound list model, not from the separate array
            // parameter.
            if (model.SelectedCategoryIds != null)
            {
                foreach (var categoryId in model.SelectedCategoryIds)
                {
                    var category = _categoryService.GetCategoryById(categoryId);

                    // Ids whose category cannot be found are skipped without an error.
                    if (category != null)
                    {
                        var mapping = _entityMappingService
                            .GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(model.EntityType, model.EntityId, categoryId, MappingType.Category);

                        // The existence check means a category that is already mapped, or selected
                        // twice, gets only one mapping. New mappings start at DisplayOrder 0.
                        if (mapping == null)
                        {
                            _entityMappingService.InsertEntityMapping(new EntityMapping()
                            {
                                EntityId = model.EntityId,
                                MappedEntityId = category.Id,
                                EntityType = model.EntityType,
                                MappingType = MappingType.Category,
                                DisplayOrder = 0
                            });
                        }
                    }
                }
            }

            // Prepare model
            var productModel = _categoryModelFactory.PrepareCategorySearchModel(new CategorySearchModel());

            // These ViewBag values are passed to the re-rendered popup view.
            ViewBag.RefreshPage = true;
            ViewBag.btnId = btnId;

            return PartialView("CategoryAddPopup", productModel);
        }

        [HttpPost]
        public ActionResult CategoryAddPopupList(CategorySearchModel searchModel, EntityType entityType, int entityId)
        {
            // The client's paging window is saved first. The factory is then asked for every
            // category by starting at 0 with a length of int.MaxValue.
            var searchPageSize = searchModel.Length;
            var searchStartPosition = searchModel.Start;
            searchModel.Length = int.MaxValue;
            searchModel.Start = 0;
            var categoryList = _categoryModelFactory.PrepareCategoryListModel(searchModel);
            // The saved Start and Length are put back, so the search model again carries the
            // client's window.
            searchModel.Length = searchPageSize;
            searchModel.Start = searchStartPosition;

            // The page is cut in memory. For example, Start 20 and Length 10 skip 20 rows and keep
            // the next 10.
            var result = categoryList.Data.Skip(searchStartPosition).Take(searchPageSize).ToList();
            foreach (var item in result)
            {
                var mapping = _entityMappingService
                    .GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(entityType, entityId, item.Id, MappingType.Category);

                // One mapping lookup is run per row on the page. Each row is flagged Selected when
                // this entity is already mapped to that category.
                item.CustomProperties.Add("Selected", mapping != null);
            }

            // The list model's Data is replaced with just the current page, while the model itself
            // still comes from the full query.
            categoryList.Data = result;

            return Json(categoryList);
        } 
        #endregion
    }
}
