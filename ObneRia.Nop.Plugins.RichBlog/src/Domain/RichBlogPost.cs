/*
 * Entity tying a blog post id to a home page picture id and a picture id.
 */
using Nop.Core;
using Nop.Core.Domain.Seo;

namespace ObneRia.Nop.Plugins.RichBlog.Domain
{
    public class RichBlogPost : BaseEntity, ISlugSupported
    {
        public int HomePagePictureId { get; set; }

        public int PictureId { get; set; }

        public int BlogPostId { get; set; }
    }
}
