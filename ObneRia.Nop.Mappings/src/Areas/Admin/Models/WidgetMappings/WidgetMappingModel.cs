/*
 * Admin edit model for a widget mapping: it names the owning entity by type and id and offers a
 * select list of supported widget zones.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.WidgetMappings
{
    /// <summary>
    /// Represents a widget mapping model
    /// </summary>
    public partial record WidgetMappingModel : BaseNopEntityModel
    {
        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public SelectList SupportedWidgetZones { get; set; }
    }
}
