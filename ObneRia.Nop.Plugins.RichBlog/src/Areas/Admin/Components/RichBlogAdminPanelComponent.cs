/*
 * Builds the admin RichBlog panel for a blog post, but only when the current user may manage this
 * plugin. The view gets a map from sub-panel component names to the argument objects each one is
 * invoked with, and every argument carries the post id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Areas.Admin.Models.Blogs;
using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Framework.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Components
{
    [ViewComponent(Name = "RichBlogAdminPanel")]
    public class RichBlogAdminPanelComponent : BasenorveRiaComponent
    {
        private readonly IAccessControlHelper _accessControlHelper;

        public RichBlogAdminPanelComponent(IAccessControlHelper accessControlHelper) 
        {
            this._accessControlHelper = accessControlHelper;
        }

        public async Task<IViewComponentResult> InvokeAsync(BlogPostModel additionalData)
        {
            if (await this._accessControlHelper.HasManagePluginPermissionAsync("ObneRia.Nop.Plugins.RichBlog"))
            {
                // Each key names a view component, and each value's additionalData property binds
                // to that component's additionalData parameter, which the picture and category
                // panels here take as an int.
                var tabParameters = new Dictionary<string, object>
                {
                    { "RichBlogAdminPicturePanel", new { additionalData = additionalData.Id } },
                    { "RichBlogAdminCategoryPanel", new { additionalData = additionalData.Id } },
                    { "RichBlogAdminRelatedBlogPostsPanel", new { additionalData = additionalData.Id } }
                };

                return View("RichBlog", tabParameters);
            }
            else
            {
                // Without permission the panel renders as empty content rather than an error.
                return Content(string.Empty);
            }
        }
    }
}
