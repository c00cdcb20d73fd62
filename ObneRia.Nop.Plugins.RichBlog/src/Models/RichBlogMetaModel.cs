/*
 * Holds a blog post's title, link and image URL, with no defaults set.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogMetaModel : BaseNopModel
{
    public string? BlogPostTitle { get; set; }

    public string? BlogPostUrl { get; set; }

    public string BlogPostImageUrl { get; set; }
}
