/*
 * Names the neighbouring posts by title and slug; each pair stays null until a caller sets it.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogPrevNextModel : BaseNopModel
{
    public string? PreviousBlogPostTitle { get; set; }

    public string? PreviousBlogPostSeName { get; set; }

    public string? NextBlogPostTitle { get; set; }

    public string? NextBlogPostSeName { get; set; }
}
