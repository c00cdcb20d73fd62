/*
 * Admin endpoints for the vendor-mappings grid and its add-vendor popup. They list, reorder,
 * delete and create EntityMapping rows of MappingType.Vendor, each linking one entity, given by id
 * and EntityType, to a vendor. GridList reads the mappings and drops those whose vendor no longer
 * exists before paging, and Update and Delete act on one mapping by id. The popup pair shows a
 * vendor search and inserts mappings for the ticked vendors, while VendorAddPopupList marks which
 * listed vendors are already mapped. All state lives behind the mapping and vendor services; the
 * controller keeps nothing between requests.
 */
using ObneRia.Nop.Mappings.Areas.Admin.Models.VendorMappings;
using ObneRia.Nop.Mappings.Services;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Domain.Enums;
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Extensions;
using Nop.Core;
using Nop.Services.Vendors;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Models.Vendors;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Kendoui;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Mappings.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Controllers
{
    public class VendorMappingsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly IEntityMappingService _entityMappingService;
        private readonly IVendorService _vendorService;
        private readonly IVendorModelFactory _vendorModelFactory;

        #endregion

        #region Constructor

        public VendorMappingsAdminController(IEntityMappingService entityMappingService,
            IVendorService vendorService,
            IVendorModelFactory vendorModelFactory)
        {
            _entityMappingService = entityMappingService;
            _vendorService = vendorService;
            _vendorModelFactory = vendorModelFactory;
        }

        #endregion

        #region Methods

        [HttpPost]
        public ActionResult GridList(VendorMappingSearchModel searchModel, int entityId, EntityType entityType)
        {
            // The result is an IQueryable, so the Where, Count and OrderBy below compose onto it
            // instead of onto a loaded list.
            var mappings = _entityMappingService.GetAllMappingsByEntityTypeEntityIdAndMappingType(entityType, entityId, MappingType.Vendor);

            var mappedVendorIds = mappings.Select(x => x.MappedEntityId).ToArray();
            var totalMappings = mappings.Count();

            var availableVendors = _vendorService.GetVendorsByIds(mappedVendorIds);
            var availableVendorIds = availableVendors.Select(x => x.Id);

            // A count mismatch means some mapped vendors were not found. For example, mappings to
            // vendors 4, 7 and 9 with vendor 7 deleted give 3 mappings but 2 vendors. The stale
            // rows are then handed to the service for removal and filtered out here, so the grid
            // rows and total reflect the 2 that remain.
            if (totalMappings != availableVendors.Count)
            {
                _entityMappingService.RemoveDeletedEntitiesFromEntityMappings(mappings, availableVendorIds);

                mappings = mappings.Where(m => availableVendorIds.Contains(m.MappedEntityId));
                totalMappings = mappings.Count();
            }

            // The mappings are ordered by mapping Id and loaded into a list before the projection.
            // Each row's vendor name is then taken from the vendors already fetched above rather
            // than from a new query per row.
            var mappingModels = mappings
                .OrderBy(x => x.Id)
                .ToList()
                .Select(x =>
                {
                    var vendor = availableVendors.FirstOrDefault(p => p.Id == x.MappedEntityId);
                    return new VendorMappingModel
                    {
                        Id = x.Id,
                        VendorId = x.MappedEntityId,
                        EntityId = entityId,
                        DisplayOrder = x.DisplayOrder,
                        VendorName = vendor.Name,
                    };
                })
                .ToList();

            // PagedList takes a zero-based page index while the grid's Page is one-based, so page
            // 1 becomes index 0. The whole sorted list goes in, and PagedList keeps only the
            // requested page.
            var pagedList = new PagedList<VendorMappingModel>(mappingModels, searchModel.Page - 1, searchModel.PageSize);
            // PrepareToGrid fills the grid model from the search model and the page; the lambda
            // just returns the page already built.
            var model = new VendorMappingListModel().PrepareToGrid(searchModel, pagedList, () => pagedList);

            return Json(model);
        }

        [HttpPost]
        public ActionResult Update(VendorMappingModel model)
        {
            if (model != null)
            {
                var entityMapping = _entityMappingService.GetEntityMappingById(model.Id);

                // Only DisplayOrder is taken from the posted row, so the vendor and entity of a
                // mapping cannot be changed here. An unknown id is ignored, and an empty JSON
                // result comes back either way.
                if (entityMapping != null)
                {
                    entityMapping.DisplayOrder = model.DisplayOrder;

                    _entityMappingService.UpdateEntityMapping(entityMapping);
                }
            }

            return EmptyJson;
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Id 0 is treated as no mapping and returns without a lookup.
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

        #endregion

        #region Popup

        public ActionResult VendorAddPopup(int entityId, EntityType entityType)
        {
            // The entity type and id travel in the search model's CustomProperties, so the popup
            // view has them alongside the vendor search.
            var viewModel = _vendorModelFactory.PrepareVendorSearchModel(new VendorSearchModel());

            viewModel.CustomProperties.Add("EntityType", entityType);
            viewModel.CustomProperties.Add("EntityId", entityId);

            return PartialView("VendorAddPopup", viewModel);
        }

        [HttpPost]
        [FormValueRequired("save")]
        public ActionResult VendorAddPopup(string btnId, int[] selectedVendorIds, VendorMappingListModel model)
        {
            // A ticked id is used only if it still names a vendor and no mapping for this entity
            // and vendor exists yet, so saving the same selection twice adds nothing. New mappings
            // start at DisplayOrder 0.
            if (model.SelectedVendorIds != null)
            {
                foreach (var vendorId in model.SelectedVendorIds)
                {
                    var vendor = _vendorService.GetVendorById(vendorId);

                    if (vendor != null)
                    {
                        var exists = _entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(model.EntityType,
                            model.EntityId, vendorId, MappingType.Vendor);

                        if (exists == null)
                        {
                            _entityMappingService.InsertEntityMapping(
                                new EntityMapping
                                {
                                    EntityId = model.EntityId,
                                    MappedEntityId = vendor.Id,
                                    EntityType = model.EntityType,
                                    MappingType = MappingType.Vendor,
                                    DisplayOrder = 0
                                });
                        }
                    }
                }
            }

            var viewModel = _vendorModelFactory.PrepareVendorSearchModel(new VendorSearchModel());
            // RefreshPage and the button id are passed to the popup view through ViewBag, along
            // with a freshly prepared vendor search model.
            ViewBag.RefreshPage = true;
            ViewBag.btnId = btnId;

            return PartialView("VendorAddPopup", viewModel);
        }

        [HttpPost]
        public ActionResult VendorAddPopupList(VendorSearchModel searchModel, EntityType entityType, int entityId)
        {
            // The requested window is saved and replaced by Start 0 and Length int.MaxValue, so
            // the factory builds the full vendor list. The saved values are then restored and
            // applied here; for example, Start 20 and Length 10 keep the 21st to 30th vendors of
            // the full result.
            var backupPageSize = searchModel.Length;
            var backupPageIndex = searchModel.Start;
            searchModel.Length = int.MaxValue;
            searchModel.Start = 0;

            var vendors = _vendorModelFactory.PrepareVendorListModel(searchModel);

            searchModel.Length = backupPageSize;
            searchModel.Start = backupPageIndex;

            var vendorsListModel = vendors.Data.Skip(backupPageIndex).Take(backupPageSize).ToList();

            // Only vendors on the page get a mapping lookup, one call each. The Selected flag
            // records whether this entity already maps to that vendor.
            foreach (var vendor in vendorsListModel)
            {
                var existing = _entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(entityType, entityId,
                    vendor.Id, MappingType.Vendor);

                vendor.CustomProperties.Add("Selected", existing != null);
            }

            // Data is replaced by the page slice, while the rest of the list model, as the factory
            // built it for the full list, is returned unchanged.
            vendors.Data = vendorsListModel;

            return Json(vendors);
        }
        #endregion
    }
}
