/*
 * Renders the "List" view for the product mappings of one entity. The model it passes carries only
 * the entity id and type that the calling view supplied, unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.ProductMappings;

namespace ObneRia.Nop.Mappings.Areas.Admin.Components
{
    [ViewComponent(Name = "ProductMappingsAdmin")]
    public class ProductMappingsAdminComponent : ViewComponent
    {
        #region Methods

        public IViewComponentResult Invoke(int entityId, EntityType entityType)
        {
            var model = new ProductMappingListModel
            {
                EntityId = entityId,
                EntityType = entityType,
            };

            return View("List", model);
        }

        #endregion
    }
}
