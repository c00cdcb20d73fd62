using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.VendorMappings
{
    /// <summary>
    /// One row of the grid: a vendor mapped to the entity, with its display order.
    /// </summary>
    public record VendorMappingModel : BaseNopEntityModel
    {
        public int VendorId { get; set; }

        public int EntityId { get; set; }

        public int DisplayOrder { get; set; }

        public string VendorName { get; set; }
    }
}
