/*
 * Carries the admin form data for picking posts to attach to a category: a title filter and a
 * store filter, the store choices for the dropdown, the ids the user ticked, and the target
 * category id.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Domain.Catalog;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public class AddPostModel
    {
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Post.SearchPostName")]
        public string SearchPostTitle { get; set; }

        public IList<SelectListItem> AvailableStores { get; set; }
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Category.SearchStoreId")]
        public int SearchStoreId { get; set; }

        // Selected Ids
        public IList<int> SelectedPostIds { get; set; }

        // parent object id
        public int CategoryId { get; set; }
    }
}
