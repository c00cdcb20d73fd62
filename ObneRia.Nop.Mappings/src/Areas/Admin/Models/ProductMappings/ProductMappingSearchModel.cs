/*
 * Empty record, so product mapping searches carry only BaseSearchModel's paging values.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ProductMappings
{
    public record ProductMappingSearchModel : BaseSearchModel
    {
    }
}
