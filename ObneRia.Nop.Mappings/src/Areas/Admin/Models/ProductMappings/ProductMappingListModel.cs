using System.Collections.Generic;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.ProductMappings
{
    /// <summary>
    /// The product mappings of one entity; on the add popup's post, the product ids chosen.
    /// </summary>
    public record ProductMappingListModel : BasePagedListModel<ProductMappingModel>
    {
        public int EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public IList<int> SelectedProductIds { get; set; }
    }
}
