/*
 * Admin model that ties a blog post, by BlogPostId, to its home page and main pictures and to a
 * theme name.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;

public record RichBlogPostModel
    : BaseNopEntityModel
{
    [NopResourceDisplayName("ObneRia.RichBlog.Admin.HomePagePictureId")]
    [UIHint("Picture")]
    public int HomePagePictureId { get; set; }

    [NopResourceDisplayName("ObneRia.RichBlog.Admin.PictureId")]
    [UIHint("Picture")]
    public int PictureId { get; set; }

    public int BlogPostId { get; set; }

    public string Theme { get; set; }
}
