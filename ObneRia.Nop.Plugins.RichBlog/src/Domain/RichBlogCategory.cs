/*
 * Blog category entity with language, display order, publishing flag, SEO fields and slug. It
 * supports slugs and store mapping.
 */
using Nop.Core;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;

namespace ObneRia.Nop.Plugins.RichBlog.Domain
{
    public class RichBlogCategory : BaseEntity, IStoreMappingSupported, ISlugSupported
    {
        public int LanguageId { get; set; }

        public string Name { get; set; }

        public int DisplayOrder { get; set; }

        public bool Published { get; set; }

        public string SEOTitle { get; set; }

        public string SEODescription { get; set; }

        public string SEOKeywords { get; set; }

        public string SEName { get; set; }

        /// <summary>
        /// When true, store mappings decide which stores show the category.
        /// </summary>
        public bool LimitedToStores { get; set; }
    }
}
