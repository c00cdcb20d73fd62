/*
 * Paged grid result whose rows are OverridedProductModel records.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public record OverridedProductListModel : BasePagedListModel<OverridedProductModel>
    {
    }
}
