/*
 * Row model for the paged admin list of widget mappings, holding the widget zone, the owning
 * entity's type and id, and its display order.
 */
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.WidgetMappings
{
    /// <summary>
    /// Represents a widget mapping model for list
    /// </summary>
    public partial record WidgetMappingGridModel : BaseNopEntityModel
    {
        public string WidgetZone { get; set; }

        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public int DisplayOrder { get; set; }
    }
}
