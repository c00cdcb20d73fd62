using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Paged grid result whose rows are OverridedCustomerModel records.
    /// </summary>
    public record OverridedCustomerListModel : BasePagedListModel<OverridedCustomerModel>
    {
    }
}
