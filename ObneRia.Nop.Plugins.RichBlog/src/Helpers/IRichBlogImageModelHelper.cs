using ObneRia.Nop.Plugins.RichBlog.Models;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    /// <summary>
    /// Contract for asynchronously building the rich blog image model for a blog post ID.
    /// </summary>
    public interface IRichBlogImageModelHelper
    {
        Task<RichBlogImageModel> PrepareRichBlogImageModelAsync(int blogPostId);
    }
}
