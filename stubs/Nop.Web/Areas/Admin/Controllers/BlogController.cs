// Stand-in for the host platform: the admin area's blog post editor pages.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Blogs;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Blogs;
using Nop.Web.Framework.Controllers;

namespace Nop.Web.Areas.Admin.Controllers
{
    public class BlogController : BaseAdminController
    {
        private readonly IBlogService _blogService;

        public BlogController(IBlogService blogService) => _blogService = blogService;

        public IActionResult BlogPostCreate() => View(new BlogPostModel());

        /// <summary>
        /// No permission is checked here, unlike the host platform's admin controller.
        /// </summary>
        public async Task<IActionResult> BlogPostEdit(int id)
        {
            var blogPost = await _blogService.GetBlogPostByIdAsync(id);
            return blogPost == null ? RedirectToAction("Index", "Home") : View(blogPost.ToModel<BlogPostModel>());
        }
    }
}
