using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a blog post list model
    /// </summary>
    public record RichBlogPostListModel : BasePagedListModel<BlogPostModel>
    {
    }
}
