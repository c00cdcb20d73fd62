/*
 * Extends the base blog post view model with two picture URLs and a theme string.
 */
using Nop.Web.Models.Blogs;

namespace ObneRia.Nop.Plugins.RichBlog.Models
{
    public record BlogPostModelnorveRia : BlogPostModel
    {
        public string HomePagePictureUrl { get; set; }

        public string PictureUrl { get; set; }

        public string Theme { get; set; }
    }
}
