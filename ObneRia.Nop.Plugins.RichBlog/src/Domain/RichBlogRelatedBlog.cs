/*
 * Pairs a blog post with a related post and an ordering value.
 */
using Nop.Core;

namespace ObneRia.Nop.Plugins.RichBlog.Domain
{
    public class RichBlogRelatedBlog : BaseEntity
    {
        public int BlogPostId { get; set; }

        public int RelatedBlogPostId { get; set; }

        public int DisplayOrder { get; set; }
    }
}
