/*
 * Keeps cached condition data in step with the database by listening for entity change events and
 * clearing the cache when they arrive. Every handler makes the same call. It removes all entries
 * whose keys start with the conditions prefix, whichever entity changed. The event payloads are
 * never read. The class holds no state beyond the injected cache manager, and handlers need no
 * particular call order.
 */
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Events;
using Nop.Services.Events;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Consumers
{
    /// <summary>
    /// Implements thirteen event subscriptions: insert, update and delete for conditions,
    /// statements, product overrides and customer overrides, plus delete only for groups.
    /// </summary>
    public class ConditionCacheConsumer : IConsumer<EntityInsertedEvent<Condition>>,
        IConsumer<EntityUpdatedEvent<Condition>>,
        IConsumer<EntityDeletedEvent<Condition>>,

        IConsumer<EntityInsertedEvent<ConditionStatement>>,
        IConsumer<EntityUpdatedEvent<ConditionStatement>>,
        IConsumer<EntityDeletedEvent<ConditionStatement>>,

        IConsumer<EntityDeletedEvent<ConditionGroup>>,

        IConsumer<EntityInsertedEvent<ProductOverride>>,
        IConsumer<EntityUpdatedEvent<ProductOverride>>,
        IConsumer<EntityDeletedEvent<ProductOverride>>,

        IConsumer<EntityInsertedEvent<CustomerOverride>>,
        IConsumer<EntityUpdatedEvent<CustomerOverride>>,
        IConsumer<EntityDeletedEvent<CustomerOverride>>
    {

        /// <summary>
        /// This single shared cache is the one every handler clears; no handler reads from it or
        /// adds to it.
        /// </summary>
        private readonly IStaticCacheManager _cacheManager;
        public ConditionCacheConsumer(IStaticCacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        /// <summary>
        /// Clearing by prefix instead of by entity id means one edited condition drops the cached
        /// data for all conditions at once.
        /// </summary>
        public void HandleEvent(EntityInsertedEvent<Condition> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityUpdatedEvent<Condition> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityDeletedEvent<Condition> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        /// <summary>
        /// Statement changes clear the same prefix as condition changes, so entries built from
        /// statements are dropped along with the rest.
        /// </summary>
        public void HandleEvent(EntityInsertedEvent<ConditionStatement> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityUpdatedEvent<ConditionStatement> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityDeletedEvent<ConditionStatement> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        /// <summary>
        /// Only group deletion is handled, so inserting or updating a group causes no removal
        /// through this class.
        /// </summary>
        public void HandleEvent(EntityDeletedEvent<ConditionGroup> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        /// <summary>
        /// Product override changes also clear the full conditions prefix rather than any
        /// product-specific key.
        /// </summary>
        public void HandleEvent(EntityInsertedEvent<ProductOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityUpdatedEvent<ProductOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityDeletedEvent<ProductOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        /// <summary>
        /// Customer override changes follow the same pattern, clearing the full prefix with no
        /// customer-specific key.
        /// </summary>
        public void HandleEvent(EntityInsertedEvent<CustomerOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityUpdatedEvent<CustomerOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }

        public void HandleEvent(EntityDeletedEvent<CustomerOverride> eventMessage)
        {
            this._cacheManager.RemoveByPrefix("ObneRia.Nop.Conditions.Entity.Type.Conditions");
        }
    }
}
