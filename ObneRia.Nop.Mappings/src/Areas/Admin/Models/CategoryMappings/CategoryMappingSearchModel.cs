/*
 * Adds no fields, so a category mapping grid uses BaseSearchModel's paging values alone.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.CategoryMappings
{
    public record CategoryMappingSearchModel : BaseSearchModel
    {
    }
}
