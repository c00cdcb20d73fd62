using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Paging of the product-overrides grid.
    /// </summary>
    public record OverridedProductSearchModel : BaseSearchModel
    {
    }
}
