/*
 * Carries the admin form data for picking related blog posts for one post. It holds a title filter
 * and a store filter, the store choices for the dropdown, the selected post ids, and the id of the
 * post that receives them.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Domain.Blogs;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public class AddRelatedBlogPostModel
    {
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.RelatedBlogPost.SearchBlogTitle")]
        public string SearchBlogTitle { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.RelatedBlogPost.SearchStoreId")]
        public int SearchStoreId { get; set; }

        public IList<SelectListItem> AvailableStores { get; set; }

        // Selected Ids
        public IList<int> SelectedBlogPostIds { get; set; }

        // parent object id
        public int BlogPostId { get; set; }
    }
}
