/*
 * Carries the title and SE name of a neighbouring blog post.
 */
namespace ObneRia.Nop.Plugins.RichBlog.Models
{
    public class PrevNextBlogPostModel
    {
        public string Title { get; set; }
        public string SEName { get; set; }
    }
}
