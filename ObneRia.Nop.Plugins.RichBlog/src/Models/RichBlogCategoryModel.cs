/*
 * Per-language blog category data for views: display name, SEO title, description and keywords,
 * URL slug, plus language and post count.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogCategoryModel : BaseNopEntityModel
{
    public RichBlogCategoryModel()
    {
    }

    public int LanguageId { get; set; }

    public string? LanguageName { get; set; }

    public string? Name { get; set; }

    public string? SEOTitle { get; set; }

    public string? SEODescription { get; set; }

    public string? SEOKeywords { get; set; }

    public string? SEName { get; set; }

    /// <summary>
    /// Starts at zero; nothing in this type computes it.
    /// </summary>
    public int NumberOfBlogPosts { get; set; }
}
