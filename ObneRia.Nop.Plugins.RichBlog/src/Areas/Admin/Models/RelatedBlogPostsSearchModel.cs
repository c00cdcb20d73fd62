using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a related blog posts search model
    /// </summary>
    public record RelatedBlogPostsSearchModel : BaseSearchModel
    {
    }
}
