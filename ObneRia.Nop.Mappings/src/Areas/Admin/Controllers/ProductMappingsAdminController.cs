/*
 * Serves the admin screens that attach products to an entity, which is identified by an EntityType
 * and an entity id, through EntityMapping records of MappingType.Product. GridList loads the
 * entity's mappings and the products they point to. If any products are missing, it hands the
 * found ids to the mapping service and narrows the query, then returns the rows ordered and paged
 * as grid JSON. Update changes only a mapping's display order, and Delete removes one mapping. The
 * add flow renders a product search popup whose rows are flagged Selected when already mapped, and
 * the saved popup form inserts mappings for newly chosen products.
 */
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.ProductMappings;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Mappings.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Services.Catalog;
using Nop.Services.Shipping;
using Nop.Services.Vendors;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;

namespace ObneRia.Nop.Mappings.Areas.Admin.Controllers
{
    public class ProductMappingsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly IEntityMappingService _entityMappingService;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IVendorService _vendorService;
        private readonly IShippingService _shippingService;
        private readonly IWorkContext _workContext;
	    private readonly IProductModelFactory _productModelFactory;
	    private readonly AdminAreaSettings _adminAreaSettings;
        private readonly IProductAttributeService _productAttributeService;

        #endregion Fields

        #region Ctor

        public ProductMappingsAdminController(IEntityMappingService entityMappingService,
		    IProductService productService, ICategoryService categoryService,
            IManufacturerService manufacturerService, IVendorService vendorService,
            IWorkContext workContext, IShippingService shippingService,
            IProductModelFactory productModelFactory, AdminAreaSettings adminAreaSettings,
		    IProductAttributeService productAttributeService)
        {
            _entityMappingService = entityMappingService;
            _productService = productService;
            _productModelFactory = productModelFactory;
            _adminAreaSettings = adminAreaSettings;
            _productAttributeService = productAttributeService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _vendorService = vendorService;
            _workContext = workContext;
            _shippingService = shippingService;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Paging happens in memory: every mapping of the entity is loaded and ordered, and only
        /// then cut into a page.
        /// </summary>
        [HttpPost]
        public ActionResult GridList(ProductMappingSearchModel searchModel, int entityId, EntityType entityType)
        {
            var entityMappingsIqueryable = _entityMappingService.GetAllMappingsByEntityTypeEntityIdAndMappingType(entityType, entityId, MappingType.Product);
            // The ids are materialized once so that their count can be compared with the number of
            // products actually returned.
            var availableProductIds = entityMappingsIqueryable.Select(x => x.MappedEntityId).ToArray();
            var availableProductIdsCount = availableProductIds.Count();
            var availableProducts = this._productService.GetProductsByIds(availableProductIds);
            var availableProductIdsRetrieved = availableProducts.Select(x => x.Id);

            // For example, if 5 ids are mapped and only 4 products come back, the counts differ.
            // The found ids go to the service, and the query is narrowed so that the grid works
            // with the 4 surviving mappings.
            if (availableProductIdsCount != availableProducts.Count)
            {
                this._entityMappingService.RemoveDeletedEntitiesFromEntityMappings(entityMappingsIqueryable, availableProductIdsRetrieved);

                entityMappingsIqueryable = entityMappingsIqueryable.Where(m => availableProductIdsRetrieved.Contains(m.MappedEntityId));
                var totalCount = entityMappingsIqueryable.Count();
            }

            // Sorting by Id after DisplayOrder keeps mappings with equal display order, such as
            // the 0 given on insert, in a fixed order across requests.
            var mapping = entityMappingsIqueryable.OrderBy(x => x.DisplayOrder).ThenBy(x => x.Id).ToList();

            var items = mapping
                .Select(x =>
                {
                    // Each mapping's product is found by scanning the already loaded list, not by
                    // another database call.
                    var product = availableProducts.FirstOrDefault(p => p.Id == x.MappedEntityId);
                    return new ProductMappingModel
                    {
                        Id = x.Id,
                        ProductId = x.MappedEntityId,
                        EntityId = entityId,
                        DisplayOrder = x.DisplayOrder,
                        ProductName = product.Name
                    };
                })
                .ToList();

            searchModel.CustomProperties.Add("EntityType", entityType);
            searchModel.CustomProperties.Add("EntityId", entityId);

            // Page is one-based while PagedList takes a page index, so Page 2 with PageSize 10
            // becomes index 1, which holds items 10 to 19.
            var pagedList = new PagedList<ProductMappingModel>(items, searchModel.Page - 1, searchModel.PageSize);

            // The delegate returns the list that is already paged, so PrepareToGrid does not query
            // again.
            var gridModel = new ProductMappingListModel().PrepareToGrid(searchModel, pagedList, () =>
            {
                return pagedList;
            });

            return Json(gridModel);
        }

        /// <summary>
        /// Only DisplayOrder is copied from the posted model. A null model or an unknown id changes
        /// nothing and still returns JSON null.
        /// </summary>
        [HttpPost]
        public ActionResult Update(ProductMappingModel model)
        {
            if (model != null)
            {
                var entityMapping = _entityMappingService.GetEntityMappingById(model.Id);

                if (entityMapping != null)
                {
                    entityMapping.DisplayOrder = model.DisplayOrder;

                    _entityMappingService.UpdateEntityMapping(entityMapping);
                }
            }

            return this.Json(null);
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // An id of 0 returns at once without a lookup. A mapping that is not found also ends
            // in EmptyJson, so both cases give the caller the same reply.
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
        /// Shared by the two GET actions below so that both views receive a product search model
        /// tagged with the target entity's type and id.
        /// </summary>
        public ProductSearchModel PrepareProductSearchModel(int entityId, EntityType entityType)
        {
            var searchModel = _productModelFactory.PrepareProductSearchModel(new ProductSearchModel());

            searchModel.CustomProperties.Add("EntityType", entityType);
            searchModel.CustomProperties.Add("EntityId", entityId);

            return searchModel;
        }

        public ActionResult ProductAddPopup(int entityId, EntityType entityType)
        {
            var model = PrepareProductSearchModel(entityId, entityType);

            return PartialView("ProductAddPopup", model);
        }

        public ActionResult ProductMappingsAdd(int entityId, EntityType entityType)
        {
            var model = PrepareProductSearchModel(entityId, entityType);

            return PartialView("ProductAdd", model);
        }

        /// <summary>
        /// Runs only when the posted form carries the "save" value. Ids are read from
        /// model.SelectedProductIds and the entity comes from the posted model.
        /// </summary>
        [HttpPost]
        [FormValueRequired("save")]
        public ActionResult ProductAddPopup(
            string btnId, int[] selectedProductIds, ProductMappingListModel model)
        {
            if (model.SelectedProductIds != null)
            {
                foreach (var id in model.SelectedProductIds)
                {
                    var product = _productService.GetProductById(id);
                    // Ids with no product, or with a product already mapped to this entity, are
                    // skipped, so re-posting the same selection inserts nothing twice.
                    if (product != null && _entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(model.EntityType, model.EntityId, id, MappingType.Product) == null)
                    {
                        _entityMappingService.InsertEntityMapping(new EntityMapping
                        {
                            EntityId = model.EntityId,
                            MappedEntityId = product.Id,
                            EntityType = model.EntityType,
                            MappingType = MappingType.Product,
                            DisplayOrder = 0
                        });
                    }
                }
            }

            // The popup is re-rendered with a fresh search model, and the ViewBag values pass the
            // refresh flag and the button id to the view.
            var searchModel = _productModelFactory.PrepareProductSearchModel(new ProductSearchModel());

            ViewBag.RefreshPage = true;
            ViewBag.btnId = btnId;

            return PartialView("ProductAddPopup", searchModel);
        }

        /// <summary>
        /// Returns one page of products for the popup grid, each flagged Selected when it is
        /// already mapped to the given entity.
        /// </summary>
        [HttpPost]
        public ActionResult ProductAddPopupList(ProductSearchModel searchModel, EntityType entityType, int entityId)
        {
            int? searchedProductId = null;
            // The SKU is first matched against products and then against attribute combinations,
            // whose ProductId is used when no product has that SKU.
            var product = _productService.GetProductBySku(searchModel.GoDirectlyToSku);
            if (product == null)
            {
                searchedProductId = _productAttributeService.GetProductAttributeCombinationBySku(searchModel.GoDirectlyToSku)?.ProductId;
            }
            else
            {
                searchedProductId = product.Id;
            }

            ProductListModel productList = null;
            ProductModel productModel = null;
            // When a product was found, the whole list is fetched in one page so that the row
            // whose own Sku equals GoDirectlyToSku can be picked out. Paging is saved first so it
            // can be restored.
            if (searchedProductId.HasValue)
            {
                var searchLength = searchModel.Length;
                var searchStart = searchModel.Start;

                searchModel.Length = Int32.MaxValue;
                searchModel.Start = 0;

                productList = _productModelFactory.PrepareProductListModel(searchModel);
                productModel = productList.Data.FirstOrDefault(x => !String.IsNullOrEmpty(x.Sku) && x.Sku.Equals(searchModel.GoDirectlyToSku));
                // On a match, the result shrinks to that single row and both totals are set to 1
                // to keep the grid's counts consistent.
                if (productModel != null)
                {
                    productList.Data = new List<ProductModel>() { productModel };
                    productList.RecordsTotal = 1;
                    productList.RecordsFiltered = 1;
                }
                else
                {
                    // Without a matching row, the original paging is restored so that the ordinary
                    // query below returns the requested page.
                    searchModel.Length = searchLength;
                    searchModel.Start = searchStart;
                }
            }
            // This also covers a SKU that matched nothing, since productModel then stays null.
            if (productList == null || productModel == null)
            {
                productList = _productModelFactory.PrepareProductListModel(searchModel);
            }

            var products = productList.Data.ToList();

            // Each listed product costs one mapping lookup. The Selected flag tells the view which
            // rows are already mapped.
            foreach (var product1 in products)
            {
                var productMapping = _entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(entityType, entityId, product1.Id, MappingType.Product);

                product1.CustomProperties.Add("Selected", productMapping != null);
            }

            productList.Data = products;

            return this.Json(productList);
        }

        #endregion Methods
    }
}
