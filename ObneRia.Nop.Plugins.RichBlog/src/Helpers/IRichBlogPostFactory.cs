using Nop.Core.Domain.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    /// <summary>
    /// Contract for creating the plugin's RichBlogPost from a core nopCommerce BlogPost.
    /// </summary>
    public interface IRichBlogPostFactory
    {
        RichBlogPost CreateRichBlogPost(BlogPost blogPost);
    }
}
