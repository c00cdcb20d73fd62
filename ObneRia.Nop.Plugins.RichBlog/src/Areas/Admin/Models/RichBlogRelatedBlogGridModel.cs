/*
 * One row of an admin related blog grid: a post's title, language name and selection flag.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;

public record RichBlogRelatedBlogGridModel
    : BaseNopEntityModel
{
    public string Title { get; set; }

    public string LanguageName { get; set; }

    public bool Selected { get; set; }
}
