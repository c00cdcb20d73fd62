/*
 * Adds nothing: manufacturer mapping grids page by BaseSearchModel's fields alone.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ManufacturerMappings
{
    public record ManufacturerMappingSearchModel : BaseSearchModel
    {
    }
}
