/*
 * Defines the cache keys for the rich blog's public models as nopCommerce CacheKey templates.
 * Their {0}-style slots are filled with arguments when a key is used. Each key passes the shared
 * pattern as its prefix, so removing cached entries by that prefix clears every key here at once.
 */
using Nop.Core.Caching;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants
{
    public static class CacheKeys
    {
        public const string RichBlogCacheKeyPattern = "nop.pres.norveria.rich.blog";

        /// <summary>
        /// A new CacheKey is built on every get, unlike the static fields further down, which are
        /// created once and shared.
        /// </summary>
        public static CacheKey RichBlogHomePageModelCacheKey
        {
            get
            {
                // The doubled braces escape interpolation and leave literal placeholders, so the
                // key text is the pattern followed by -{0}-{1}-{2}-{3}-{4}, which takes five
                // arguments.
                var key = $"{RichBlogCacheKeyPattern}-{{0}}-{{1}}-{{2}}-{{3}}-{{4}}";
                return new CacheKey(key, RichBlogCacheKeyPattern);
            }
        }
        public static CacheKey RichBlogFooterModelCacheKey
        {
            get
            {
                var key = $"{RichBlogCacheKeyPattern}-{{0}}-{{1}}";
                return new CacheKey(key, RichBlogCacheKeyPattern);
            }
        }

        /// <summary>
        /// Carries its own segment, so identical arguments never produce the footer key's cache
        /// entry.
        /// </summary>
        public static CacheKey RichBlogPostsCountForEachCategoryCacheKey
            = new CacheKey(RichBlogCacheKeyPattern + "-posts-count-for-each-category-{0}-{1}", RichBlogCacheKeyPattern);

        public static CacheKey RichBlogImageModelCacheKey
            = new CacheKey(RichBlogCacheKeyPattern + "-cached-image-for-blog-post-{0}-{1}-{2}", RichBlogCacheKeyPattern);

        public static CacheKey RichBlogPrevNextModelCacheKey
            = new CacheKey(RichBlogCacheKeyPattern + "-cached-prev-next-for-blog-post-{0}-{1}", RichBlogCacheKeyPattern);
    }
}
