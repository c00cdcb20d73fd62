using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Framework.Areas.Admin.Models
{
    /// <summary>
    /// The stores an entity is limited to, and the stores to choose from.
    /// </summary>
    public record StoreMappingModel : BaseNopModel
    {
        public IList<int> SelectedStoreIds { get; set; } = new List<int>();

        public IList<SelectListItem> AvailableStores { get; set; } = new List<SelectListItem>();
    }
}
