/*
 * Keeps the blog search index and the plugin's cached data in step with database changes by
 * handling nopCommerce entity events. Inserting or updating a BlogPost re-indexes that post, and
 * deleting one removes its index record. Store mappings added or removed for a blog post re-index
 * it too, since the indexed row carries store IDs. Changes to categories, post-category mappings
 * and related blogs touch no index and only clear cache entries. Every handler that acts clears
 * all cache entries under one shared key prefix, after any index work.
 */
using Nop.Core.Caching;
using Nop.Core.Domain.Blogs;
using Nop.Core.Events;
using Nop.Services.Blogs;
using Nop.Services.Events;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Plugins.RichBlog.DTO;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;
using Nop.Core.Domain.Stores;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure.Cache
{
    public class RichBlogModelCacheEventConsumer :
        IConsumer<EntityInsertedEvent<BlogPost>>,
        IConsumer<EntityUpdatedEvent<BlogPost>>,
        IConsumer<EntityDeletedEvent<BlogPost>>,
        IConsumer<EntityInsertedEvent<RichBlogCategory>>,
        IConsumer<EntityUpdatedEvent<RichBlogCategory>>,
        IConsumer<EntityDeletedEvent<RichBlogCategory>>,
        IConsumer<EntityInsertedEvent<RichBlogPostCategoryMapping>>,
        IConsumer<EntityDeletedEvent<RichBlogPostCategoryMapping>>,
        IConsumer<EntityInsertedEvent<RichBlogRelatedBlog>>,
        IConsumer<EntityUpdatedEvent<RichBlogRelatedBlog>>,
        IConsumer<EntityDeletedEvent<RichBlogRelatedBlog>>,
        IConsumer<EntityInsertedEvent<StoreMapping>>,
        IConsumer<EntityDeletedEvent<StoreMapping>>
    {
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly ILuceneIndexHelper _luceneIndexHelper;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IBlogService _blogService;
        private readonly ILuceneSearchService<RichBlogPostRow> _luceneSearchService;
        private readonly RichBlogSettings _richBlogSettings;
        public RichBlogModelCacheEventConsumer(
            IStaticCacheManager staticCacheManager,
            ILuceneIndexHelper luceneIndexHelper,
            IRichBlogPostService richBlogPostService,
            IBlogService blogService,
            ILuceneSearchService<RichBlogPostRow> luceneSearchService,
            RichBlogSettings richBlogSettings
        )
        {
            this._staticCacheManager = staticCacheManager;
            this._luceneIndexHelper = luceneIndexHelper;
            this._richBlogPostService = richBlogPostService;
            this._blogService = blogService;
            this._luceneSearchService = luceneSearchService;
            this._richBlogSettings = richBlogSettings;
        }

        /// <summary>
        /// Re-indexes before clearing the cache by prefix. With Lucene disabled, the helper call
        /// returns early and only the cache is cleared.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<BlogPost> eventMessage)
        {
            await this.IndexBlogPostWithLuceneAsync(eventMessage.Entity.Id);
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        /// <summary>
        /// Same as insert: the row is rebuilt from current data and replaces the earlier index
        /// entry through AddUpdateLuceneIndex.
        /// </summary>
        public async Task HandleEventAsync(EntityUpdatedEvent<BlogPost> eventMessage)
        {
            await this.IndexBlogPostWithLuceneAsync(eventMessage.Entity.Id);
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        /// <summary>
        /// Removes the index record keyed by the deleted post's Id, without building a row.
        /// </summary>
        public async Task HandleEventAsync(EntityDeletedEvent<BlogPost> eventMessage)
        {
            this._luceneSearchService.ClearLuceneIndexRecord(eventMessage.Entity.Id);
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        /// <summary>
        /// Only mappings whose EntityName equals "BlogPost", ignoring case, are acted on. Mappings
        /// for any other entity type change neither the index nor the cache.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<StoreMapping> eventMessage)
        {
            var storeMapping = eventMessage.Entity;
            var entityName = storeMapping.EntityName.ToLowerInvariant();
            if (entityName == nameof(BlogPost).ToLowerInvariant())
            {
                await this.IndexBlogPostWithLuceneAsync(storeMapping.EntityId);
                await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
            }
        }

        /// <summary>
        /// Deleting a mapping re-indexes as well, so the row's StoreIds are rebuilt from the
        /// mappings found at that point. Other entity types are ignored.
        /// </summary>
        public async Task HandleEventAsync(EntityDeletedEvent<StoreMapping> eventMessage)
        {
            var storeMapping = eventMessage.Entity;
            var entityName = storeMapping.EntityName.ToLowerInvariant();
            if (entityName == nameof(BlogPost).ToLowerInvariant())
            {
                await this.IndexBlogPostWithLuceneAsync(storeMapping.EntityId);
                await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
            }
        }

        /// <summary>
        /// Resolves the BlogPost by its Id, then the matching rich post. When no rich post exists,
        /// a RichBlogPost carrying only BlogPostId is built in memory, not stored here, so the post
        /// still gets indexed.
        /// </summary>
        private async Task IndexBlogPostWithLuceneAsync(int entityId)
        {
            if (this._richBlogSettings.DisableLuceneSearch)
            {
                return;
            }

            var blogPost = await this._blogService.GetBlogPostByIdAsync(entityId);
            var richBlogPost = await this._richBlogPostService.GetRichBlogPostByBlogPostIdAsync(blogPost.Id);

            if (richBlogPost == null)
            {
                richBlogPost = new RichBlogPost()
                {
                    BlogPostId = blogPost.Id
                };
            }

            // The helper checks DisableLuceneSearch again and skips the post if its BlogPost
            // cannot be loaded.
            await this._luceneIndexHelper.IndexBlogPostWithLuceneAsync(richBlogPost);
        }

        /// <summary>
        /// Category, post-category mapping and related-blog events only clear the cached entries
        /// under the shared prefix.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<RichBlogCategory> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<RichBlogPostCategoryMapping> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<RichBlogPostCategoryMapping> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<RichBlogCategory> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<RichBlogCategory> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<RichBlogRelatedBlog> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<RichBlogRelatedBlog> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }

        /// <summary>
        /// Related-blog deletions, like inserts and updates, leave the search index untouched.
        /// </summary>
        public async Task HandleEventAsync(EntityDeletedEvent<RichBlogRelatedBlog> eventMessage)
        {
            await _staticCacheManager.RemoveByPrefixAsync("nop.pres.norveria.rich.blog");
        }
    }
}
