/*
 * Adds no members; vendor mapping searches use only BaseSearchModel's paging fields.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.VendorMappings
{
    public record VendorMappingSearchModel : BaseSearchModel
    {
    }
}
