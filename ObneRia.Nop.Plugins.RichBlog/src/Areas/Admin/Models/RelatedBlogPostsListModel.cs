/*
 * Paged list of blog post rows for the related posts grid; it adds no members of its own.
 */
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;


namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public record RelatedBlogPostsListModel : BasePagedListModel<BlogPostModel>
    {
    }
}
