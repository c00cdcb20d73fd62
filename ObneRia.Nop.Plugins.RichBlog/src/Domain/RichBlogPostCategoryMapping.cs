/*
 * Links one blog post to one category, with a LimitedToStores flag for store mapping support.
 */
using Nop.Core;
using Nop.Core.Domain.Stores;

namespace ObneRia.Nop.Plugins.RichBlog.Domain
{
    public class RichBlogPostCategoryMapping : BaseEntity, IStoreMappingSupported
    {
        public int BlogPostId { get; set; }

        public int CategoryId { get; set; }

        public bool LimitedToStores { get; set; }
    }
}
