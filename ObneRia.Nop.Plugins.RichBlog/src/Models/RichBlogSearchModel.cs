/*
 * Carries a search phrase, its result items and paging state for a blog search page.
 */
using Nop.Web.Framework.Models;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogSearchModel : BaseNopModel
{
    /// <summary>
    /// Items and paging start non-null, so a view can render a result page that has no matches.
    /// </summary>
    public RichBlogSearchModel()
    {
        Items = new List<SearchModel>();
        PagingFilteringContext = new RichBlogPagingFilteringModel();
    }

    public string Phrase { get; set; }

    public IList<SearchModel> Items { get; set; }

    public RichBlogPagingFilteringModel PagingFilteringContext { get; set; }
}
