/*
 * Carries a page of related blog post admin models for an admin list, adding nothing to its
 * paged-list base.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public record RelatedPostsListModel : BasePagedListModel<RelatedBlogPostAdminModel>
    {
    }
}
