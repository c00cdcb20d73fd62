using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.CategoryMappings
{
    /// <summary>
    /// One row of the grid: a category mapped to the entity, with its display order.
    /// </summary>
    public record CategoryMappingModel : BaseNopEntityModel
    {
        public int CategoryId { get; set; }

        public int EntityId { get; set; }

        public int DisplayOrder { get; set; }

        public string CategoryName { get; set; }
    }
}
