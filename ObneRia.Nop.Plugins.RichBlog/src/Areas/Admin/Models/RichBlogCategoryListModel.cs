using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a blog post list model of rich blog categories
    /// </summary>
    public record RichBlogCategoryListModel : BasePagedListModel<RichBlogCategoryAdminModel>
    {
    }
}
