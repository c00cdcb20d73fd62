using Nop.Web.Framework.UI.Paging;

namespace ObneRia.Nop.Plugins.RichBlog.Models;

public partial record RichBlogPagingFilteringModel : BasePageableModel
{
}
