using System.Collections.Generic;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ManufacturerMappings
{
    /// <summary>
    /// The manufacturer mappings of one entity; on the add popup's post, the manufacturer ids chosen.
    /// </summary>
    public record ManufacturerMappingListModel : BasePagedListModel<ManufacturerMappingModel>
    {
        public int EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public IList<int> SelectedManufacturerIds { get; set; }
    }
}
