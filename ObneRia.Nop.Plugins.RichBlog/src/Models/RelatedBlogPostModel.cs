/*
 * Holds one related blog post for display: its title, SEO name, image URL, body overview and
 * categories.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Models
{
    public record RelatedBlogPostModel : BaseNopEntityModel
    {
        public RelatedBlogPostModel()
        {
            // Starts empty so callers can add categories without a null check.
            Categories = new List<RichBlogCategoryModel>();
        }

        public string RelatedBlogPostTitle { get; set; }
        public string RelatedBlogPostSEName { get; set; }
        
        public string RelatedBlogPostImgUrl { get; set; }
        public string RelatedBlogPostBodyOverview { get; set; }
        
        public IList<RichBlogCategoryModel> Categories { get; set; }
    }
}
