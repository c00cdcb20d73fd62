/*
 * Carries the admin blog post list filters, a title text and a store id, on top of
 * BaseSearchModel's paging fields. Its labels reuse the core blog resource keys.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;

public record RichBlogPostSearchModel
    : BaseSearchModel
{
    [NopResourceDisplayName("Admin.ContentManagement.Blog.BlogPosts.List.SearchPostTitle")]
    public string SearchPostTitle { get; set; }

    [NopResourceDisplayName("Admin.ContentManagement.Blog.BlogPosts.List.SearchStoreId")]
    public int SearchStoreId { get; set; }
}
