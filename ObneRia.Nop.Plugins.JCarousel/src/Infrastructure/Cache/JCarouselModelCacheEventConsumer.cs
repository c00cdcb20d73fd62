/*
 * Keeps cached carousel presentation data in step with the catalog. It subscribes to insert,
 * update and delete events for products, manufacturers, vendors, categories, carousels and both
 * entity-mapping types, and each of its 21 handlers clears every static cache entry whose key
 * starts with "nop.pres.jcarousel.". No handler reads the event payload, so one change to any of
 * these entities drops all carousel entries at once. The cache manager is resolved from the engine
 * on first use and reused afterwards.
 */
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Vendors;
using Nop.Core.Events;
using Nop.Core.Infrastructure;

using Nop.Services.Events;

using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Mappings.Domain;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Cache
{
    /// <summary>
    /// Each interface in this list is matched by one HandleEventAsync overload below, chosen by
    /// event type.
    /// </summary>
    public class JCarouselModelCacheEventConsumer :
            //event consumers
            IConsumer<EntityInsertedEvent<Product>>,
            IConsumer<EntityUpdatedEvent<Product>>,
            IConsumer<EntityDeletedEvent<Product>>,

            IConsumer<EntityInsertedEvent<Manufacturer>>,
            IConsumer<EntityUpdatedEvent<Manufacturer>>,
            IConsumer<EntityDeletedEvent<Manufacturer>>,

            IConsumer<EntityInsertedEvent<Vendor>>,
            IConsumer<EntityUpdatedEvent<Vendor>>,
            IConsumer<EntityDeletedEvent<Vendor>>,
            IConsumer<EntityUpdatedEvent<Category>>,
            IConsumer<EntityDeletedEvent<Category>>,
            IConsumer<EntityInsertedEvent<Category>>,

            // Carousel Event Consumers
            IConsumer<EntityInsertedEvent<Carousel>>,
            IConsumer<EntityDeletedEvent<Carousel>>,
            IConsumer<EntityUpdatedEvent<Carousel>>,

            // Entity Mapping Event Consumers
            IConsumer<EntityInsertedEvent<EntityMapping>>,
            IConsumer<EntityDeletedEvent<EntityMapping>>,
            IConsumer<EntityUpdatedEvent<EntityMapping>>,

            // Entity Widget Mapping Event Consumers
            IConsumer<EntityInsertedEvent<EntityWidgetMapping>>,
            IConsumer<EntityDeletedEvent<EntityWidgetMapping>>,
            IConsumer<EntityUpdatedEvent<EntityWidgetMapping>>
    {
        /// <summary>
        /// Holds the resolved cache manager; it stays null until the first handler runs.
        /// </summary>
        private IStaticCacheManager _staticCacheManager;

        /// <summary>
        /// Resolves IStaticCacheManager from the engine container on first access instead of
        /// through constructor injection, then returns that same instance on later calls to this
        /// consumer.
        /// </summary>
        private IStaticCacheManager StaticCacheManager
        {
            get
            {
                if (_staticCacheManager == null)
                {
                    _staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
                }

                return _staticCacheManager;
            }
        }

        /// <summary>
        /// Category inserts, updates and deletes are all handled, so adding, renaming or removing a
        /// category clears the prefix.
        /// </summary>
        public async Task HandleEventAsync(EntityUpdatedEvent<Category> eventMessage)
        {
            // The trailing dot limits removal to keys under the jcarousel namespace. For example,
            // a key "nop.pres.jcarousel.home" is removed, while "nop.pres.jcarouselx" is kept.
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Category> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<Category> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Manufacturer> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<Manufacturer> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<Manufacturer> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Vendor> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<Vendor> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<Vendor> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        /// <summary>
        /// A product change clears the whole prefix, not just entries tied to that product, because
        /// no key is built from the event's entity.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<Product> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<Product> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Product> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        /// <summary>
        /// Carousel changes need the same clearing; otherwise an edited carousel would still be
        /// served from entries cached before the change.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<Carousel> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<Carousel> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<Carousel> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        /// <summary>
        /// EntityMapping and EntityWidgetMapping changes clear the same prefix. These types come
        /// from the mappings library rather than from the catalog.
        /// </summary>
        public async Task HandleEventAsync(EntityInsertedEvent<EntityMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<EntityMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityUpdatedEvent<EntityMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityInsertedEvent<EntityWidgetMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        public async Task HandleEventAsync(EntityDeletedEvent<EntityWidgetMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }

        /// <summary>
        /// To watch another entity type, add its IConsumer entry to the class declaration and an
        /// overload like this one.
        /// </summary>
        public async Task HandleEventAsync(EntityUpdatedEvent<EntityWidgetMapping> eventMessage)
        {
            await this.StaticCacheManager.RemoveByPrefixAsync("nop.pres.jcarousel.");
        }
    }
}
