using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ManufacturerMappings
{
    /// <summary>
    /// One row of the grid: a manufacturer mapped to the entity, with its display order.
    /// </summary>
    public record ManufacturerMappingModel : BaseNopEntityModel
    {
        public int ManufacturerId { get; set; }

        public int EntityId { get; set; }

        public int DisplayOrder { get; set; }

        public string ManufacturerName { get; set; }
    }
}
