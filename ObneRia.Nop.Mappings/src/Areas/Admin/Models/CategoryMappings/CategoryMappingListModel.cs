using System.Collections.Generic;
using Nop.Web.Framework.Models;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Mappings.Areas.Admin.Models.CategoryMappings
{
    /// <summary>
    /// The category mappings of one entity; on the add popup's post, the category ids chosen.
    /// </summary>
    public record CategoryMappingListModel : BasePagedListModel<CategoryMappingModel>
    {
        public int EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public IList<int> SelectedCategoryIds { get; set; }
    }
}
