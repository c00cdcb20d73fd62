/*
 * Creates a new RichBlogPost tied to an existing BlogPost by its Id, with both picture IDs set to
 * 0.
 */
using Nop.Core.Domain.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public class RichBlogPostFactory : IRichBlogPostFactory
    {
        public RichBlogPost CreateRichBlogPost(BlogPost blogPost)
        {
            return new RichBlogPost()
            {
                BlogPostId = blogPost.Id,
                HomePagePictureId = 0,
                PictureId = 0
            };
        }
    }
}
