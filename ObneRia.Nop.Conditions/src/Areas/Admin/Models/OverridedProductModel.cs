using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// One row of the product-overrides grid or of the popup's product search.
    /// </summary>
    public record OverridedProductModel : BaseNopEntityModel
    {
        public int ProductId { get; set; }
        public int ConditionId { get; set; }
        public string ProductName { get; set; }
        public string ProductEditUrl { get; set; }
        public string Sku { get; set; }
        public string ProductState { get; set; }
        public bool Included { get; set; }
        public bool Selected { get; set; }
        public bool Published { get; set; }
    }
}
