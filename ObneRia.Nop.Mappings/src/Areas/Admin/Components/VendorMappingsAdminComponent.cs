/*
 * Renders the "List" view for the vendor mappings of one entity. The model it passes carries only
 * the entity id and type that the calling view supplied, unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.VendorMappings;

namespace ObneRia.Nop.Mappings.Areas.Admin.Components
{
    [ViewComponent(Name = "VendorMappingsAdmin")]
    public class VendorMappingsAdminComponent : ViewComponent
    {
        #region Methods

        public IViewComponentResult Invoke(int entityId, EntityType entityType)
        {
            var model = new VendorMappingListModel
            {
                EntityId = entityId,
                EntityType = entityType,
            };

            return View("List", model);
        }

        #endregion
    }
}
