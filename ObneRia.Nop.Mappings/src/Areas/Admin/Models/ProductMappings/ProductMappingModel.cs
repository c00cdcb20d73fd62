using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ProductMappings
{
    /// <summary>
    /// One row of the grid: a product mapped to the entity, with its display order.
    /// </summary>
    public record ProductMappingModel : BaseNopEntityModel
    {
        public int ProductId { get; set; }

        public int EntityId { get; set; }

        public int DisplayOrder { get; set; }

        public string ProductName { get; set; }
    }
}
