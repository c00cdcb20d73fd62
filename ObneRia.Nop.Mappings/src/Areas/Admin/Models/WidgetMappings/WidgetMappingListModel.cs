/*
 * Paged admin list whose rows are WidgetMappingGridModel entries.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.WidgetMappings
{
    public record WidgetMappingListModel : BasePagedListModel<WidgetMappingGridModel>
    {
    }
}
