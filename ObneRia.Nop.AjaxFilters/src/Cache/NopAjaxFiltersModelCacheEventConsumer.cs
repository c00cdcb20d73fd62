/*
 * Clears the plugin's manufacturer filter entries from a named static cache whenever nopCommerce
 * publishes an insert, update or delete event for settings, manufacturers, product-manufacturer
 * links or categories. Each handler makes the same RemoveByPattern call with the one pattern,
 * which carries no category or language id and so drops the entries of every category and language
 * at once. Setting events go through RemoveOnPluginSetting, which clears the cache only for the
 * plugin's own setting names. Every other event clears it unconditionally.
 */
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Services.Events;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.Cache
{
    /// <summary>
    /// Removes the cached manufacturer filter models, and the manufacturer lists they are made
    /// from, when the plugin's settings, a manufacturer, a product's manufacturer or a category
    /// change.
    /// </summary>
    public class NopAjaxFiltersModelCacheEventConsumer :
        IConsumer<EntityInserted<Setting>>,
        IConsumer<EntityUpdated<Setting>>,
        IConsumer<EntityDeleted<Setting>>,
        IConsumer<EntityInserted<Manufacturer>>,
        IConsumer<EntityUpdated<Manufacturer>>,
        IConsumer<EntityDeleted<Manufacturer>>,
        IConsumer<EntityInserted<ProductManufacturer>>,
        IConsumer<EntityUpdated<ProductManufacturer>>,
        IConsumer<EntityDeleted<ProductManufacturer>>,
        IConsumer<EntityInserted<Category>>,
        IConsumer<EntityUpdated<Category>>,
        IConsumer<EntityDeleted<Category>>
    {
        /// <summary>
        /// The manufacturer filter model of a category ({0}) in a language ({1}).
        /// </summary>
        public const string NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_MODEL_KEY = "ObneRia.nop.ajax.filters.manufacturer.filters.model-{0}-{1}";

        /// <summary>
        /// The keys of those models and of the manufacturer service's lists of a category.
        /// </summary>
        public const string NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY = "ObneRia.nop.ajax.filters.manufacturer.filters.model-|manufacturerservicenorveria.getmanufacturersbycategoryid-";

        /// <summary>
        /// Resolved by name rather than as the default ICacheManager, and shared by every handler.
        /// </summary>
        private ICacheManager CacheManager;

        public NopAjaxFiltersModelCacheEventConsumer()
        {
            // The cache manager is looked up here rather than injected, so the engine's container
            // must already be built when the consumer is created.
            this.CacheManager = EngineContext.Current.ContainerManager.Resolve<ICacheManager>(Constants.NopStaticCacheManager);
        }

        public void HandleEvent(EntityInserted<Setting> eventMessage)
        {
            this.RemoveOnPluginSetting(eventMessage.Entity);
        }

        public void HandleEvent(EntityUpdated<Setting> eventMessage)
        {
            this.RemoveOnPluginSetting(eventMessage.Entity);
        }

        public void HandleEvent(EntityDeleted<Setting> eventMessage)
        {
            this.RemoveOnPluginSetting(eventMessage.Entity);
        }

        /// <summary>
        /// Any manufacturer change clears every category's entries, since the pattern cannot tell
        /// which categories list that manufacturer.
        /// </summary>
        public void HandleEvent(EntityInserted<Manufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityUpdated<Manufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityDeleted<Manufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        /// <summary>
        /// Linking or unlinking a product and a manufacturer changes which manufacturers a
        /// category's products have, which is the list the filter is built from.
        /// </summary>
        public void HandleEvent(EntityInserted<ProductManufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityUpdated<ProductManufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityDeleted<ProductManufacturer> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        /// <summary>
        /// When IncludeProductsFromSubcategories is set, a category change can alter the
        /// manufacturers counted under its parent categories.
        /// </summary>
        public void HandleEvent(EntityInserted<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityUpdated<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        public void HandleEvent(EntityDeleted<Category> eventMessage)
        {
            this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
        }

        /// <summary>
        /// Only the plugin's own settings ("nopajaxfilterssettings.…") make the models.
        /// </summary>
        private void RemoveOnPluginSetting(Setting setting)
        {
            // The prefix is the settings class name lowercased plus a dot,
            // "nopajaxfilterssettings.". So "nopajaxfilterssettings.widgetzone" clears the cache
            // and "catalogsettings.pagesize" does not. StartsWith is case-sensitive, so a name
            // stored in another case would not match.
            if (setting.Name.StartsWith(typeof(NopAjaxFiltersSettings).Name.ToLowerInvariant() + "."))
            {
                this.CacheManager.RemoveByPattern(NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_PATTERN_KEY);
            }
        }
    }
}
