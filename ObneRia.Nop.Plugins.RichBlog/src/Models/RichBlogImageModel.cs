/*
 * Bundles a post's title, link and image URL with a flag for whether the details page is showing.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogImageModel : BaseNopModel
{ 
    public bool IsBlogDetailsPage { get; set; }

    public string? BlogPostTitle { get; set; }

    public string? BlogPostUrl { get; set; }

    public string BlogPostImageUrl { get; set; }
}
