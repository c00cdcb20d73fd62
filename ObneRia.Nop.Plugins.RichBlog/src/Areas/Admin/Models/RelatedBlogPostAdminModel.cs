/*
 * Admin view model that links one blog post to a related post, with the related post's title,
 * SEName and ordering.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    public record RelatedBlogPostAdminModel : BaseNopEntityModel
    {
        public int BlogPostId { get; set; }

        public int RelatedBlogPostId { get; set; }

        /// <summary>
        /// Nullable.
        /// </summary>
        public string? RelatedBlogPostTitle { get; set; }

        public string? RelatedBlogPostSEName { get; set; }

        public int DisplayOrder { get; set; }
    }
}
