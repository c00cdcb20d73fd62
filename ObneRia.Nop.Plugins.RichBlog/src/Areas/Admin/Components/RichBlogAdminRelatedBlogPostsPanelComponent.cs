/*
 * Renders the admin related-blog-posts panel view, passing the integer it is given through as the
 * view's model.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework.Components;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Components;

[ViewComponent(Name = "RichBlogAdminRelatedBlogPostsPanel")]
public class RichBlogAdminRelatedBlogPostsPanelComponent : BasenorveRiaComponent
{
    public IViewComponentResult Invoke(int additionalData)
    {
        return View<int>("RichBlogRelatedBlogPostsPanel", additionalData);
    }
}
