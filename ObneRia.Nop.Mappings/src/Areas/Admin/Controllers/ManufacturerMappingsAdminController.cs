/*
 * Manages an admin-facing list of links from one entity, identified by an entity type and id, to
 * manufacturers, all stored through the entity mapping service. The grid action loads the entity's
 * manufacturer mappings, purges any whose manufacturer no longer exists, adds manufacturer names
 * and pages the result in memory. The popup actions show all manufacturers with a Selected flag
 * marking those already mapped, and on save insert a mapping with display order zero for each
 * chosen manufacturer that has none yet. Update changes only a mapping's display order, and Delete
 * removes a mapping by its own id.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.ManufacturerMappings;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Extensions;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Mappings.Services;
using NopMappingsAdminController = ObneRia.Nop.Framework.Areas.Admin.Controllers.BasenorveRiaAdminController;

namespace ObneRia.Nop.Mappings.Areas.Admin.Controllers
{
    public class ManufacturerMappingsAdminController : NopMappingsAdminController
    {
        #region Fields

        private readonly IEntityMappingService _entityMappingService;
        private readonly IManufacturerService _manufacturerService;
        private readonly ILocalizationService _localizationService;
        private readonly IManufacturerModelFactory _manufacturerModelFactory;

        #endregion

        #region Ctor

        public ManufacturerMappingsAdminController(
            IEntityMappingService entityMappingService,
            IManufacturerService manufacturerService,
            ILocalizationService localizationService,
            IManufacturerModelFactory manufacturerModelFactory
        )
        {
            this._entityMappingService = entityMappingService;
            this._manufacturerService = manufacturerService;
            this._localizationService = localizationService;
            this._manufacturerModelFactory = manufacturerModelFactory;
        }

        #endregion

        #region Methods

        [HttpPost]
        public ActionResult GridList(ManufacturerMappingSearchModel searchModel, int entityId, EntityType entityType)
        {
            // Mappings are matched on entity type, entity id and the manufacturer mapping type, so
            // mappings of other kinds for the same entity are not shown here.
            var entities = this._entityMappingService.GetAllMappingsByEntityTypeEntityIdAndMappingType(entityType, entityId, MappingType.Manufacturer);
            var entityIds = entities.Select(x => x.MappedEntityId).ToArray();
            var totalCount = entities.Count();
            var availableManufacturers = this._manufacturerService.GetManufacturersByIds(entityIds);

            var availableManufacturerIds = availableManufacturers.Select(x => x.Id);
            // Fewer manufacturers than mappings means some mapped ids point at manufacturers that
            // no longer load; for example 5 mappings with 4 manufacturers found leaves one stale
            // mapping to purge.
            if (totalCount != availableManufacturers.Count)
            {
                this._entityMappingService.RemoveDeletedEntitiesFromEntityMappings(entities, availableManufacturerIds);

                // The stale mappings are also filtered out of this response, and the filter is
                // what lets the name lookup below find a manufacturer for each remaining row.
                entities = entities
                    .Where(m => availableManufacturerIds.Contains(m.MappedEntityId));

                totalCount = entities.Count();
            }

            // Rows are ordered by mapping id, not by display order, and materialised before the
            // projection so the name lookup runs in memory against the already-loaded
            // manufacturers.
            var result = entities
                .OrderBy(x => x.Id)
                .ToList()
                .Select(x =>
                {
                    var manufacturer = availableManufacturers
                        .FirstOrDefault(p => p.Id == x.MappedEntityId);

                    return new ManufacturerMappingModel
                    {
                        Id = x.Id,
                        ManufacturerId = x.MappedEntityId,
                        EntityId = entityId,
                        DisplayOrder = x.DisplayOrder,
                        ManufacturerName = manufacturer.Name
                    };
                }).ToList();

            // The search model's page is 1-based while the paged list takes a zero-based index;
            // with Page 2 and PageSize 10 the list holds rows 11 to 20.
            var pagedList = new PagedList<ManufacturerMappingModel>(result, searchModel.Page - 1, searchModel.PageSize);

            var gridModel = new ManufacturerMappingListModel().PrepareToGrid(
                searchModel,
                pagedList,
                () => pagedList);
            return Json(gridModel);
        }

        [HttpPost]
        public ActionResult Update(ManufacturerMappingModel model)
        {
            // A null model or an unknown mapping id is ignored, and the response is a null JSON
            // value either way.
            if (model != null)
            {
                var entityMapping = this._entityMappingService.GetEntityMappingById(model.Id);
                if (entityMapping != null)
                {
                    entityMapping.DisplayOrder = model.DisplayOrder;
                    this._entityMappingService.UpdateEntityMapping(entityMapping);
                }
            }

            return Json(null);
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // An id of zero returns at once without a lookup; an unknown id also ends with the
            // same empty JSON.
            if (id == 0)
            {
                return this.EmptyJson;
            }

            var entityMapping = this._entityMappingService.GetEntityMappingById(id);
            if (entityMapping != null)
            {
                this._entityMappingService.DeleteEntityMapping(entityMapping);
            }

            return EmptyJson;
        }

        public ActionResult ManufacturerAddPopup(int entityId, EntityType entityType)
        {
            var manufacturerSearchModel = this._manufacturerModelFactory.PrepareManufacturerSearchModel(new ManufacturerSearchModel());

            // Entity type and id travel in the search model's custom properties so the popup view
            // has them for its list and save requests.
            manufacturerSearchModel.CustomProperties.Add("EntityType", entityType);
            manufacturerSearchModel.CustomProperties.Add("EntityId", entityId);

            return PartialView("ManufacturerAddPopup", manufacturerSearchModel);
        }

        [HttpPost]
        [FormValueRequired("save")]
        public ActionResult ManufacturerAddPopup(string btnId, int[] selectedManufacturerIds, ManufacturerMappingListModel model)
        {
            if (model.SelectedManufacturerIds != null)
            {
                foreach (int manufacturerId in model.SelectedManufacturerIds)
                {
                    var manufacturer = this._manufacturerService.GetManufacturerById(manufacturerId);

                    if (manufacturer != null)
                    {
                        var mapping = this._entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(
                            model.EntityType, model.EntityId, manufacturerId, MappingType.Manufacturer);

                        // An existing mapping is left untouched, so saving the same selection
                        // twice creates no duplicate.
                        if (mapping == null)
                        {
                            this._entityMappingService.InsertEntityMapping(new EntityMapping
                            {
                                EntityId = model.EntityId,
                                MappedEntityId = manufacturer.Id,
                                EntityType = model.EntityType,
                                MappingType = MappingType.Manufacturer,
                                DisplayOrder = 0
                            });
                        }
                    }
                }
            }

            var manufacturerSearchModel = this._manufacturerModelFactory.PrepareManufacturerSearchModel(new ManufacturerSearchModel());

            // The view receives RefreshPage and the posted button id alongside a freshly prepared
            // search model.
            this.ViewBag.RefreshPage = true;
            this.ViewBag.btnId = btnId;

            return PartialView("ManufacturerAddPopup", manufacturerSearchModel);
        }

        [HttpPost]
        public ActionResult ManufacturerAddPopupList(ManufacturerSearchModel searchModel, EntityType entityType, int entityId)
        {
            // Start is a row offset and Length a row count, as the Skip and Take below show. The
            // factory is called with Start 0 and Length int.MaxValue to get every manufacturer,
            // then both values are restored so the search model carries the request's values
            // again.
            var pageSize = searchModel.Length;
            var pageIndex = searchModel.Start;
            searchModel.Length = int.MaxValue;
            searchModel.Start = 0;
            var manufacturers = _manufacturerModelFactory.PrepareManufacturerListModel(searchModel);
            searchModel.Length = pageSize;
            searchModel.Start = pageIndex;

            // The slice is taken here; with Start 20 and Length 10 it keeps rows 21 to 30.
            var data = manufacturers.Data.Skip(pageIndex).Take(pageSize).ToList();
            foreach (var manufacturerModel in data)
            {
                // One mapping lookup per manufacturer on the page sets its Selected flag.
                var mapping = _entityMappingService.GetMappingByEntityTypeEntityIdMappedEntityIdAndMappingType(entityType, entityId, manufacturerModel.Id, MappingType.Manufacturer);
                manufacturerModel.CustomProperties.Add("Selected", mapping != null);
            }

            manufacturers.Data = data;

            return Json(manufacturers);
        }

        #endregion
    }
}
