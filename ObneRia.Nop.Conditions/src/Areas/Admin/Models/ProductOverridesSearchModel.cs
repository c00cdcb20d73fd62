using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Paging of the popup's product search.
    /// </summary>
    public record ProductOverridesSearchModel : BaseSearchModel
    {
    }
}
