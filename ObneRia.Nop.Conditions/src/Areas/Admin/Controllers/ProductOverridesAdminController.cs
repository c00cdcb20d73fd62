/*
 * Admin endpoints that manage product overrides attached to a condition, where the condition is
 * found from an entity type and entity id. The list action resolves the condition, loads its
 * overrides, drops those whose product is missing or deleted, and returns a paged grid, while
 * update and delete act on single overrides by id. The popup action fills the filter dropdowns for
 * a product search dialog. The popup list action searches products and marks which ones already
 * have an override, and the save action creates or updates overrides for the ticked products. The
 * condition id is carried between the popup, its list and its save through the posted model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Vendors;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Areas.Admin.Controllers
{
    public class ProductOverridesAdminController : BasenorveRiaAdminController
    {
        #region Ctor
        /// <summary>
        /// Services injected by the constructor; this class declares no other fields, so nothing it
        /// adds is kept between requests.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        private readonly IConditionService _conditionService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IVendorService _vendorService;

        public ProductOverridesAdminController(
            ILocalizationService localizationService,
            IConditionService conditionService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IProductService productService,
            IWorkContext workContext,
            IVendorService vendorService)
        {
            this._localizationService = localizationService;
            this._conditionService = conditionService;

            this._conditionService = conditionService;
            this._categoryService = categoryService;
            this._manufacturerService = manufacturerService;
            this._productService = productService;
            this._workContext = workContext;
            this._vendorService = vendorService;
        }

        /// <summary>
        /// A zero or negative entityId throws ArgumentException before any query, so the list
        /// action fails instead of searching. A valid id with no stored condition yields null,
        /// which the caller handles.
        /// </summary>
        private async Task<Condition> GetConditionFromEntityCondition(EntityType entityType, int entityId)
        {
            if (entityId <= 0)
            {
                throw new ArgumentException("entityId");
            }

            return await this._conditionService.GetConditionByEntityTypeAndEntityIdAsync(entityType, entityId);
        }

        #endregion

        #region List

        [HttpPost]
        public async Task<ActionResult> ProductOverridesList(
            EntityType entityType,
            int entityId,
            OverridedProductSearchModel searchModel)
        {
            var condition = await this.GetConditionFromEntityCondition(entityType, entityId);
            // Without a condition the override list is empty, so the grid below comes back with
            // zero rows.
            var productOverrides = condition == null
                ? new List<ProductOverride>()
                : await this._conditionService.GetProductOverridesByConditionIdAsync(condition.Id);

            var productOverrideProductIds = productOverrides
                .Select(x => x.ProductId)
                .ToArray();
            var products = await this._productService.GetProductsByIdsAsync(productOverrideProductIds);
            // Deleted products are dropped here, so overrides that point at them are hidden from
            // the grid; this action does not remove them from the store.
            products = products.Where(x => !x.Deleted).ToList();

            IEnumerable<int> availableProductIds = products
                .Select(x => x.Id);

            // Only overrides whose product survived the filter are kept, which is why the lookup
            // inside the projection always finds a product.
            var productOverridesModels = productOverrides
                .Where(x => availableProductIds.Contains(x.ProductId))
                .ToList()
                .Select(x =>
                {
                    var product = products.FirstOrDefault(p => p.Id == x.ProductId);
                    // The edit link appends the product id to the admin product edit route, so
                    // product 42 links to ".../Edit/42". Included is true only for the Include
                    // state.
                    return new OverridedProductModel
                    {
                        Id = x.Id,
                        ProductId = x.ProductId,
                        ConditionId = condition.Id,
                        ProductName = product.Name,
                        ProductEditUrl = $"{this.Url.Action("Edit", "Product")}/{product.Id}",
                        Sku = product.Sku,
                        ProductState = x.ProductState.ToString(),
                        Included = (x.ProductState == OverrideState.Include)
                    };
                })
                .ToList();

            // The search model's page is 1-based and PagedList takes a 0-based index, hence the
            // minus one. Page 1 with size 15 gives items 0 to 14, and page 2 gives items 15 to 29.
            var productOverridesPagedList = new PagedList<OverridedProductModel>(
                productOverridesModels,
                searchModel.Page - 1,
                searchModel.PageSize);

            // The paged list serves both as the source and as the row factory, so the grid rows
            // are exactly the page built above.
            var gridModel = new OverridedProductListModel().PrepareToGrid(
                searchModel,
                productOverridesPagedList,
                () => productOverridesPagedList);

            return Json(gridModel);
        }

        #endregion

        #region Update

        [HttpPost]
        public async Task<ActionResult> ProductOverridesUpdate(OverridedProductModel model)
        {
            // An id of 0 names no stored override, so the empty response is returned without
            // touching the store.
            if (model.Id == 0)
            {
                return this.EmptyJson;
            }

            if (model != null)
            {
                //update product override
                var productOverride = await this._conditionService.GetProductOverrideByIdAsync(model.Id);
                if (productOverride != null)
                {
                    // The grid's checkbox maps onto the two states: true stores Include and false
                    // stores Exclude. An id with no stored override is ignored and still answered
                    // with an empty result.
                    productOverride.ProductState = model.Included ? OverrideState.Include : OverrideState.Exclude;
                    await this._conditionService.UpdateProductOverrideAsync(productOverride);
                }
            }

            return Json(null);
        }

        [HttpPost]
        public async Task<ActionResult> ProductOverridesDelete(int id)
        {
            // An id of 0 returns at once. Otherwise the delete is handed to the condition service,
            // and the same empty response is returned either way.
            if (id == 0)
            {
                return this.EmptyJson;
            }

            // Delete product override
            await this._conditionService.DeleteProductOverrideAsync(id);

            return this.EmptyJson;
        }

        #endregion

        #region Popup

        public async Task<ActionResult> ProductOverridesPopup(EntityType entityType, int entityId)
        {
            // Unlike the list action, no entityId check is made here; an entity without a
            // condition is answered with an empty result.
            var condition = await _conditionService.GetConditionByEntityTypeAndEntityIdAsync(entityType, entityId);
            if (condition == null)
            {
                return this.EmptyJson;
            }
            // The condition id goes into the model so that the popup list and the save action,
            // which receive the model back, know which condition they work on.
            var overridesModel = new ProductOverridesModel
            {
                ConditionId = condition.Id
            };

            // True when the current user is linked to a vendor.
            overridesModel.IsLoggedInAsVendor = (await this._workContext.GetCurrentVendorAsync() != null);

            //Set Categories
            overridesModel.AvailableCategories.Add(new SelectListItem
            {
                Text = await this._localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            // Each dropdown starts with an "All" item of value 0, and that value is what the popup
            // list action passes on as its filter. Categories are read for store 0 with hidden
            // ones included and are labelled by their breadcrumb path.
            var categories = await this._categoryService.GetAllCategoriesAsync(0, true);
            foreach (var c in categories)
            {
                overridesModel.AvailableCategories.Add(new SelectListItem
                {
                    Text = await this._categoryService.GetFormattedBreadCrumbAsync(c),
                    Value = c.Id.ToString()
                });
            }

            //Set Manufacturers
            overridesModel.AvailableManufacturers.Add(new SelectListItem
            {
                Text = await this._localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            // Hidden manufacturers are listed as well, by plain name.
            var manufacturers = await this._manufacturerService.GetAllManufacturersAsync(showHidden: true);
            foreach (var m in manufacturers)
            {
                overridesModel.AvailableManufacturers.Add(new SelectListItem
                {
                    Text = m.Name,
                    Value = m.Id.ToString()
                });
            }

            //Set Stores
            overridesModel.AvailableStores.Add(new SelectListItem
            {
                Text = await this._localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            // The store service comes from the base controller rather than this constructor.
            var stores = await StoreService.GetAllStoresAsync();
            foreach (var s in stores)
            {
                overridesModel.AvailableStores.Add(new SelectListItem
                {
                    Text = s.Name,
                    Value = s.Id.ToString()
                });
            }

            //Set Vendors
            overridesModel.AvailableVendors.Add(new SelectListItem
            {
                Text = await this._localizationService.GetResourceAsync("Admin.Common.All"),
                Value = "0"
            });
            // Hidden vendors are listed as well, by plain name.
            var vendors = await this._vendorService.GetAllVendorsAsync(showHidden: true);
            foreach (var v in vendors)
            {
                overridesModel.AvailableVendors.Add(new SelectListItem
                {
                    Text = v.Name,
                    Value = v.Id.ToString()
                });
            }

            return this.PartialView("ProductOverridesPopup", overridesModel);
        }

        [HttpPost]
        public async Task<ActionResult> ProductOverridesPopupList(
            ProductOverridesSearchModel searchModel,
            ProductOverridesModel overridesModel)
        {
            // The chosen category and manufacturer each become a one-element list; choosing "All"
            // sends a list holding 0.
            var categoryIds = new List<int> { overridesModel.SearchCategoryId };
            var manufacturerIds = new List<int> { overridesModel.SearchManufacturerId };

            var name = overridesModel.SearchProductName;
            var workingLanguageId = (await _workContext.GetWorkingLanguageAsync()).Id;
            // The search asks for page index 0 with int.MaxValue as the page size, so every match
            // is returned and paging happens in memory further down.
            var products = (await this._productService.SearchProductsAsync(
                0,
                int.MaxValue,
                categoryIds,
                manufacturerIds,
                overridesModel.SearchStoreId,
                overridesModel.SearchVendorId,
                0,
                null,
                false,
                false,
                null,
                null,
                0,
                name,
                false,
                true,
                true,
                false,
                workingLanguageId,
                null,
                ProductSortingEnum.Position,
                true,
                null))
                .Select(async x =>
                {
                    // Each product costs one override lookup. With no stored override, the row
                    // shows Include but Selected is false, so the dialog can tell stored overrides
                    // from defaults.
                    var productOverride = await this._conditionService
                        .GetProductOverrideByConditionAndProductIdsAsync(overridesModel.ConditionId, x.Id);
                    var productOverrideStateValue = (productOverride != null) ? productOverride.ProductState : OverrideState.Include;
                    var productOverrideState = (int)productOverrideStateValue;

                    return new OverridedProductModel
                    {
                        ConditionId = overridesModel.ConditionId,
                        ProductId = x.Id,
                        ProductName = x.Name,
                        ProductState = productOverrideStateValue.ToString(),
                        Included = (productOverrideState == (int)OverrideState.Include),
                        Selected = (productOverride != null),
                        Published = x.Published
                    };
                });

            // Reading Result waits for each lookup in turn and turns the async projections into
            // finished models.
            var models = products.Select(x=> x.Result).ToList();
                

            // Paged the same way as the list action: the 1-based page becomes a 0-based index.
            var pagedList = new PagedList<OverridedProductModel>(
                    models,
                    searchModel.Page - 1,
                    searchModel.PageSize);

            // Fill in the grid
            var gridModel = new OverridedProductListModel().PrepareToGrid(
                searchModel,
                pagedList,
                () => pagedList);

            return Json(gridModel);
        }

        /// <summary>
        /// FormValueRequired("save") routes a post here only when the form carries a value named
        /// save, which separates it from the GET popup action of the same name.
        /// </summary>
        [HttpPost]
        [FormValueRequired("save")]
        public async Task<ActionResult> ProductOverridesPopup(string btnId, ProductOverridesModel model)
        {
            // Writes happen only when ids were posted, and ids that match no existing product are
            // skipped. RefreshPage and btnId are set only in that case, telling the view to
            // refresh the caller and which button to use.
            if (model.SelectedProductIds != null)
            {
                foreach (var productId in model.SelectedProductIds)
                {
                    var product = await this._productService.GetProductByIdAsync(productId);
                    if (product != null)
                    {
                        await this._conditionService.CreateUpdateProductOverrideAsync(model.ConditionId, productId);
                    }
                }

                ViewBag.RefreshPage = true;
                ViewBag.btnId = btnId;
            }

            // The popup is rendered again from the posted model rather than rebuilt, so its
            // dropdown lists are not reloaded here.
            return this.PartialView("ProductOverridesPopup", model);
        }

        #endregion
    }
}
