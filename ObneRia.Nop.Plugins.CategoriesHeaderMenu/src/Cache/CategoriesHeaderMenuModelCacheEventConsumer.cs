/*
 * Drops every cached header-menu model whenever a category, or a product's link to a manufacturer,
 * is inserted, updated or deleted. Each of the six handlers ignores the event payload and does the
 * same pattern removal on the named cache that the menu controller and admin controller also
 * resolve, so the next page render rebuilds the menu from current data.
 */
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Cache
{
    public class CategoriesHeaderMenuModelCacheEventConsumer :
        IConsumer<EntityInserted<ProductManufacturer>>,
        IConsumer<EntityUpdated<ProductManufacturer>>,
        IConsumer<EntityDeleted<ProductManufacturer>>,
        IConsumer<EntityUpdated<Category>>,
        IConsumer<EntityDeleted<Category>>,
        IConsumer<EntityInserted<Category>>
    {
        private ICacheManager CacheManager;

        public CategoriesHeaderMenuModelCacheEventConsumer()
        {
            // This resolves the same named cache instance as the controllers, which is what lets
            // this removal reach the entries they stored.
            this.CacheManager = EngineContext.Current.ContainerManager.Resolve<ICacheManager>("ObneRia_cache_static");
        }

        public void HandleEvent(EntityInserted<ProductManufacturer> eventMessage)
        {
            // Menu keys look like CategoriesHeaderMenuModelDisplayProvider-12-1 for category 12
            // and language 1, so this prefix covers every category and language variant.
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }

        public void HandleEvent(EntityUpdated<ProductManufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }

        public void HandleEvent(EntityDeleted<ProductManufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }

        public void HandleEvent(EntityUpdated<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }

        public void HandleEvent(EntityDeleted<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }

        public void HandleEvent(EntityInserted<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");
        }
    }
}
