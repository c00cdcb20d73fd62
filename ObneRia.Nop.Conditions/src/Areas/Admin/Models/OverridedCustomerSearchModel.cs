using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Paging of the customer-overrides grid.
    /// </summary>
    public record OverridedCustomerSearchModel : BaseSearchModel
    {
    }
}
