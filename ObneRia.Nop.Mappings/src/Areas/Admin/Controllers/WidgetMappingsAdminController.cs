/*
 * Admin grid endpoints for EntityWidgetMapping rows, which tie one entity, given by id and
 * EntityType, to a widget zone with a display order. GridList returns every mapping of the entity
 * in one response. Update, Delete and Create act on single grid rows, and AddWidgetMapping adds
 * one zone from query values, skipping a zone the entity already has. All reads and writes go
 * through the injected widget mapping service.
 */
namespace ObneRia.Nop.Mappings.Areas.Admin.Controllers
{
    using Microsoft.AspNetCore.Mvc;
    using ObneRia.Nop.Framework.Areas.Admin.Controllers;
    using ObneRia.Nop.Framework.Domain.Enums;
    using ObneRia.Nop.Mappings.Areas.Admin.Models.WidgetMappings;
    using ObneRia.Nop.Mappings.Domain;
    using ObneRia.Nop.Mappings.Services;
    using global::Nop.Web.Framework.Kendoui;
    using System;
    using System.Linq;

    public class WidgetMappingsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly IEntityWidgetMappingService _entityWidgetMappingService;

        #endregion

        #region Constructor

        public WidgetMappingsAdminController(IEntityWidgetMappingService entityWidgetMappingService)
        {
            _entityWidgetMappingService = entityWidgetMappingService;
        }

        #endregion

        #region Methods

        [HttpPost]
        public ActionResult GridList(DataSourceRequest command, int entityId, EntityType entityType)
        {
            // All mappings of the entity are returned with Total equal to their count; the paging
            // values in the request play no part.
            var specifications = _entityWidgetMappingService.GetAllEntityWidgetMappingsByEntityTypeAndEntityId(entityType, entityId);

            var gridModel = new DataSourceResult
            {
                Data = specifications.Select(x => new WidgetMappingGridModel()
                {
                    Id = x.Id,
                    EntityType = entityType,
                    EntityId = entityId,
                    DisplayOrder = x.DisplayOrder,
                    WidgetZone = x.WidgetZone,
                }),
                Total = specifications.Count
            };

            return Json(gridModel);
        }

        [HttpPost]
        public ActionResult Update(WidgetMappingGridModel model)
        {
            if (model != null)
            {
                var entityew = _entityWidgetMappingService.GetEntityWidgetMappingById(model.Id);

                // Both the zone and the display order are overwritten from the posted row. A
                // missing id leaves storage untouched, and the response is still JSON null.
                if (entityew != null)
                {
                    entityew.WidgetZone = model.WidgetZone;
                    entityew.DisplayOrder = model.DisplayOrder;

                    _entityWidgetMappingService.UpdateEntityWidgetMapping(entityew);
                }
            }

            return Json(null);
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Id 0 is treated as no row and returns without a lookup.
            if (id == 0)
            {
                return EmptyJson;
            }

            var entityew = _entityWidgetMappingService.GetEntityWidgetMappingById(id);

            if (entityew != null)
            {
                _entityWidgetMappingService.DeleteEntityWidgetMapping(entityew);
            }

            return EmptyJson;
        }

        [HttpPost]
        public ActionResult Create(WidgetMappingGridModel model, EntityType entityType, int entityId)
        {
            if (model != null)
            {
                // The new row takes its entity id and type from the posted model's own fields.
                var entityew = new EntityWidgetMapping
                {
                    WidgetZone = model.WidgetZone,
                    DisplayOrder = model.DisplayOrder,
                    EntityId = model.EntityId,
                    EntityType = model.EntityType,
                };

                _entityWidgetMappingService.InsertEntityWidgetMapping(entityew);
            }

            return Json(null);
        }

        public ActionResult AddWidgetMapping(int entityId, EntityType entityType, string widgetZone, int displayOrder)
        {
            // A zero entity id raises ArgumentException, and a null, empty or whitespace zone
            // raises ArgumentNullException, so nothing is inserted in either case.
            if (entityId == 0)
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrWhiteSpace(widgetZone))
            {
                throw new ArgumentNullException(nameof(widgetZone));
            }

            // At most one mapping per entity type, entity id and zone is added by this action.
            // When one already exists, its display order is kept, the passed value is dropped, and
            // success is still reported.
            var existing = _entityWidgetMappingService.GetEntityWidgetMappingByEntityTypeEntityIdAndWidgetZone(entityType, entityId, widgetZone);

            if (existing == null)
            {
                var entityew = new EntityWidgetMapping
                {
                    EntityId = entityId,
                    EntityType = entityType,
                    WidgetZone = widgetZone,
                    DisplayOrder = displayOrder,
                };

                _entityWidgetMappingService.InsertEntityWidgetMapping(entityew);
            }

            return Json(new { success = true });
        }
        #endregion
    }
}
