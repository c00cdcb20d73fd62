using System.Collections.Generic;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.VendorMappings
{
    /// <summary>
    /// The vendor mappings of one entity; on the add popup's post, the vendor ids chosen.
    /// </summary>
    public record VendorMappingListModel : BasePagedListModel<VendorMappingModel>
    {
        public int EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public IList<int> SelectedVendorIds { get; set; }
    }
}
