/*
 * Renders the RichBlogCategoryPanel view for a blog post, passing the given integer through
 * unchanged as the view's model.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework.Components;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Components
{
    [ViewComponent(Name = "RichBlogAdminCategoryPanel")]
    public class RichBlogAdminCategoryPanelComponent : BasenorveRiaComponent
    {
        public IViewComponentResult Invoke(int additionalData)
        {
            return View("RichBlogCategoryPanel", additionalData);
        }
    }
}
