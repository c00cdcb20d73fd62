/*
 * Carries the admin form data for picking categories to attach to a post: a name filter and a
 * store filter with the store choices for its dropdown, the ids the user ticked, and the id of the
 * post they go to.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Domain.Blogs;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public class AddCategoryModel
    {
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SearchCategoryName")]
        public string SearchCategoryName { get; set; }

        public IList<SelectListItem> AvailableStores { get; set; }
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SearchStoreId")]
        public int SearchStoreId { get; set; }

        // Selected Ids
        public IList<int> SelectedCategoryIds { get; set; }

        // parent object id
        public int PostId { get; set; }
    }
}
