using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Paged grid result whose rows are CustomerOverridesModel records.
    /// </summary>
    public record CustomerOverridesListModel : BasePagedListModel<CustomerOverridesModel>
    {
    }
}
