using Nop.Core;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a rich blog category search model
    /// </summary>
    public record RichBlogCategorySearchModel : BaseSearchModel
    {
    }
}
