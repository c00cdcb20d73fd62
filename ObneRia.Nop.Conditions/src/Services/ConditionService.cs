/*
 * Manages conditions and everything attached to them: condition groups, condition statements, and
 * product and customer overrides. It also links conditions to entities through the
 * entity-condition service. Most lookups load the full set of one entity kind through its
 * repository and then filter in memory by id or by parent id. The one map kept in the static cache
 * is the map from entity id to entity-condition link for each entity type. Every insert, update
 * and delete is followed by the matching event on the event publisher for the same entity.
 * CopyConditionAsync chains the create methods in parent-to-child order so each new child can take
 * its new parent's Id.
 */
using Nop.Core.Caching;
using Nop.Data;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Domain.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Events;

namespace ObneRia.Nop.Conditions.Services
{
    public class ConditionService : IConditionService
    {
        private readonly IRepository<Condition> _conditionRepository;
        private readonly IRepository<ConditionGroup> _conditionGroupRepository;
        private readonly IRepository<ConditionStatement> _conditionStatementRepository;
        private readonly IRepository<EntityCondition> _entityConditionRepository;
        private readonly IRepository<ProductOverride> _productOverrideRepository;
        private readonly IRepository<CustomerOverride> _customerOverrideRepository;
        /// <summary>
        /// Used to announce each insert, update and delete right after the repository call for that
        /// entity succeeds.
        /// </summary>
        private readonly IEventPublisher _eventPublisher;
        /// <summary>
        /// Used only by GetConditionsForEntityTypeAsync, to cache the entity-id-to-link map under
        /// one key per entity type.
        /// </summary>
        private readonly IStaticCacheManager _cacheManager;


        /// <summary>
        /// Supplies all entity-condition links for the per-type map, and stores the new link that
        /// CopyConditionAsync creates.
        /// </summary>
        private readonly IEntityConditionService _entityConditionService;

        public ConditionService(IRepository<Condition> conditionRepository,
            IRepository<ConditionGroup> conditionGroupRepository,
            IRepository<ConditionStatement> conditionStatementRepository,
            IRepository<EntityCondition> entityConditionRepository,
            IRepository<ProductOverride> productOverrideRepository,
            IRepository<CustomerOverride> customerOverrideRepository,
            IEventPublisher eventPublisher,
            IEntityConditionService entityConditionService,
            IStaticCacheManager cacheManager)
        {
            _conditionRepository = conditionRepository;
            _conditionGroupRepository = conditionGroupRepository;
            _conditionStatementRepository = conditionStatementRepository;
            _entityConditionRepository = entityConditionRepository;
            _productOverrideRepository = productOverrideRepository;
            _customerOverrideRepository = customerOverrideRepository;
            _eventPublisher = eventPublisher;
            _entityConditionService = entityConditionService;
            _cacheManager = cacheManager;
        }

        /// <summary>
        /// Builds a map from entity id to its EntityCondition link for one entity type, keyed in
        /// the static cache by that type. The factory runs only when the key is not already cached.
        /// It filters all links from the entity-condition service down to the requested type.
        /// </summary>
        private async Task<Dictionary<int, EntityCondition>> GetConditionsForEntityTypeAsync(EntityType entityType)
        {
            var cacheKey = _cacheManager
                .PrepareKeyForDefaultCache(Constants.EntityConditionsByTypeCacheKey, entityType);

            var entityConditions = await _cacheManager.GetAsync(cacheKey, async () =>
            {
                var entityConditions = new Dictionary<int, EntityCondition>();

                var listOfEntityConditionsByEntityType = (await _entityConditionService
                        .GetAllEntityConditionsAsync())
                    .Where(x => x.EntityType == entityType)
                    .ToList();

                // If two links share an EntityId, only the first one in the service's list is
                // kept. For example, links (EntityId 5, ConditionId 2) and then (EntityId 5,
                // ConditionId 9) give a map where 5 points to condition 2.
                foreach (var entityCondition in listOfEntityConditionsByEntityType)
                {
                    if (!entityConditions.ContainsKey(entityCondition.EntityId))
                    {
                        entityConditions.Add(entityCondition.EntityId, entityCondition);
                    }
                }

                return entityConditions;
            });

            return entityConditions;
        }

        /// <summary>
        /// Loads every Condition with a pass-through query. The id and entity lookups below filter
        /// this full list in memory.
        /// </summary>
        public async Task<IList<Condition>> GetAllConditionsAsync()
        {
            var conditions = await _conditionRepository.GetAllAsync(query =>
            {
                return from c in query
                       select c;
            }, getCacheKey => null);

            return conditions;
        }

        public async Task<Condition> GetConditionByIdAsync(int conditionId)
        {
            // An id of zero throws ArgumentNullException. Any other unknown id just yields null
            // from FirstOrDefault.
            if (conditionId == 0)
            {
                throw new System.ArgumentNullException(nameof(conditionId));
            }

            return (await GetAllConditionsAsync()).FirstOrDefault(condition => condition.Id == conditionId);
        }

        /// <summary>
        /// Resolves the condition linked to one entity through the cached per-type map. The
        /// isActive flag only narrows the result: false returns the linked condition whatever its
        /// Active value, while true returns it only if it is active.
        /// </summary>
        public async Task<Condition> GetConditionByEntityTypeAndEntityIdAsync(EntityType entityType, int entityId, bool isActive = false)
        {
            if (entityId == 0)
            {
                throw new System.ArgumentNullException(nameof(entityId));
            }

            var entityConditions = await GetConditionsForEntityTypeAsync(entityType);

            Condition condition = null;
            // An entity with no link for this type returns null and never reaches the condition
            // lookup.
            if (entityConditions.ContainsKey(entityId))
            {
                var conditionFromDb = await GetConditionByIdAsync(entityConditions[entityId].ConditionId);
                // Trace: isActive false means the first test passes and the condition is returned.
                // isActive true with Active false fails both tests, so the method returns null
                // even though a link exists.
                if (!isActive || conditionFromDb.Active == isActive)
                {
                    condition = conditionFromDb;
                }
            }

            return condition;
        }

        /// <summary>
        /// Inserts a Condition with all properties at their defaults and returns that same instance
        /// after the insert.
        /// </summary>
        public async Task<Condition> CreateConditionAsync()
        {
            Condition condition = new Condition();

            await this._conditionRepository.InsertAsync(condition);

            await this._eventPublisher.EntityInsertedAsync(condition);

            return condition;
        }

        /// <summary>
        /// Inserts the given condition as is, with no null check, and returns the same instance.
        /// </summary>
        public async Task<Condition> CreateConditionAsync(Condition condition)
        {
            await this._conditionRepository.InsertAsync(condition);

            await this._eventPublisher.EntityInsertedAsync(condition);

            return condition;
        }

        public async Task<Condition> UpdateConditionAsync(Condition condition)
        {
            // A null condition throws ArgumentException before any repository call.
            if (condition == null)
            {
                throw new System.ArgumentException(nameof(condition));
            }

            await this._conditionRepository.UpdateAsync(condition);

            await this._eventPublisher.EntityUpdatedAsync(condition);

            return condition;
        }

        public async Task DeleteConditionAsync(Condition condition)
        {
            // A null condition is ignored, so no delete and no event happen.
            if (condition != null)
            {
                await this._conditionRepository.DeleteAsync(condition);
                await this._eventPublisher.EntityDeletedAsync(condition);
            }
        }

        public async Task<ConditionGroup> GetConditionGroupByIdAsync(int conditionGroupId)
        {
            // Zero throws, as in GetConditionByIdAsync. Other ids are matched against the full
            // in-memory list of groups.
            if (conditionGroupId == 0)
            {
                throw new System.ArgumentNullException(nameof(conditionGroupId));
            }

            return (await GetAllConditionGroupsAsync()).FirstOrDefault(cg => cg.Id == conditionGroupId);
        }

        /// <summary>
        /// Returns the first group of the condition whose statements are all of type Default, in
        /// the order the groups list gives. Returns null if no group qualifies.
        /// </summary>
        public async Task<ConditionGroup> GetDefaultConditionGroupByConditionAsync(int conditionId)
        {
            var conditionGroups = await GetConditionGroupsByConditionAsync(conditionId);

            ConditionGroup defaultConditionGroup = null;

            foreach (var item in conditionGroups)
            {
                var conditionStatements = await GetConditionStatementsByConditionGroupAsync(item.Id);

                // All is true for an empty sequence, so a group with no statements counts as the
                // default group.
                if (conditionStatements.All(cs => cs.ConditionType == ConditionType.Default))
                {
                    defaultConditionGroup = item;
                    break;
                }
            }

            return defaultConditionGroup;
        }

        /// <summary>
        /// Loads all groups and keeps those whose ConditionId matches. An unknown id gives an empty
        /// list, not null.
        /// </summary>
        public async Task<IList<ConditionGroup>> GetConditionGroupsByConditionAsync(int conditionId)
        {
            var allConditionGroups = await GetAllConditionGroupsAsync();

            return allConditionGroups.Where(cg => cg.ConditionId == conditionId).ToList();
        }

        public async Task CreateConditionGroupAsync(Condition condition, ConditionGroup conditionGroup)
        {
            // A null condition makes this a silent no-op. A null conditionGroup is not guarded
            // here.
            if (condition == null)
            {
                return;
            }

            // Overwrites any ConditionId already on the group, so the parent passed in always
            // wins.
            conditionGroup.ConditionId = condition.Id;

            await this._conditionGroupRepository.InsertAsync(conditionGroup);

            await this._eventPublisher.EntityInsertedAsync(conditionGroup);
        }

        public async Task CreateConditionGroupAsync(int conditionId, ConditionGroup conditionGroup)
        {
            // Resolves the id first. GetConditionByIdAsync throws for zero, and an unknown id
            // returns quietly without inserting.
            var condition = await GetConditionByIdAsync(conditionId);

            if (condition == null)
            {
                return;
            }

            conditionGroup.ConditionId = condition.Id;

            await this._conditionGroupRepository.InsertAsync(conditionGroup);

            await this._eventPublisher.EntityInsertedAsync(conditionGroup);
        }

        public async Task DeleteConditionGroupAsync(ConditionGroup conditionGroup)
        {
            if (conditionGroup == null)
            {
                return;
            }

            await this._conditionGroupRepository
                .DeleteAsync(conditionGroup);

            await this._eventPublisher.EntityDeletedAsync(conditionGroup);
        }

        public async Task DeleteConditionGroupAsync(int conditionGroupId)
        {
            // Zero returns silently here, unlike the getters, which throw for zero. An unknown id
            // resolves to null, and the object overload then ignores it.
            if (conditionGroupId == 0)
            {
                return;
            }

            var conditionGroup = await GetConditionGroupByIdAsync(conditionGroupId);

            await DeleteConditionGroupAsync(conditionGroup);
        }

        private async Task<IList<ConditionGroup>> GetAllConditionGroupsAsync()
        {
            var conditionGroups = await this._conditionGroupRepository.GetAllAsync(query =>
            {
                return from cg in query
                       select cg;
            }, getCacheKey => null);

            return conditionGroups;
        }

        /// <summary>
        /// Fetches one statement straight from the repository by id, rather than filtering the full
        /// list as the other getters do.
        /// </summary>
        public async Task<ConditionStatement> GetConditionStatementByIdAsync(int conditionStatementId)
        {
            if (conditionStatementId == 0)
            {
                throw new System.ArgumentNullException(nameof(conditionStatementId));
            }

            return await _conditionStatementRepository.GetByIdAsync(conditionStatementId, null);
        }

        /// <summary>
        /// Filters the full statement list by group id. A group with no statements gives an empty
        /// list.
        /// </summary>
        public async Task<IList<ConditionStatement>> GetConditionStatementsByConditionGroupAsync(int conditionCroupId)
        {
            return (await GetConditionStatementsAsync())
                .Where(cs => cs.ConditionGroupId == conditionCroupId).ToList();
        }

        public async Task CreateConditionStatementAsync(ConditionGroup conditionGroup, ConditionStatement conditionStatement)
        {
            // Either argument being null makes this a no-op.
            if (conditionGroup == null || conditionStatement == null)
            {
                return;
            }

            // Sets the parent link from the group object, replacing any ConditionGroupId the
            // statement already had.
            conditionStatement.ConditionGroupId = conditionGroup.Id;

            await this._conditionStatementRepository.InsertAsync(conditionStatement);

            await this._eventPublisher.EntityInsertedAsync<ConditionStatement>(conditionStatement);
        }

        public async Task CreateConditionStatementAsync(int conditionGroupId, ConditionStatement conditionStatement)
        {
            // An unknown group id skips the insert. Zero throws inside GetConditionGroupByIdAsync.
            var conditionGroup = await GetConditionGroupByIdAsync(conditionGroupId);

            if (conditionGroup != null)
            {
                await CreateConditionStatementAsync(conditionGroup, conditionStatement);

                await this._eventPublisher.EntityInsertedAsync(conditionStatement);
            }
        }

        public async Task UpdateConditionStatementAsync(ConditionStatement conditionStatement)
        {
            if (conditionStatement == null)
            {
                return;
            }

            await this._conditionStatementRepository.UpdateAsync(conditionStatement);

            await this._eventPublisher.EntityUpdatedAsync(conditionStatement);
        }

        public async Task DeleteConditionStatementAsync(ConditionStatement conditionStatement)
        {
            if (conditionStatement == null)
            {
                return;
            }

            await this._conditionStatementRepository.DeleteAsync(conditionStatement);

            await this._eventPublisher.EntityDeletedAsync(conditionStatement);
        }

        private async Task<IList<ConditionStatement>> GetConditionStatementsAsync()
        {
            var conditionStatements = await this._conditionStatementRepository.GetAllAsync(query =>
            {
                return from cs in query
                       select cs;
            }, getCacheKey => null);

            return conditionStatements;
        }

        /// <summary>
        /// Loads every product override and keeps those for the given condition.
        /// </summary>
        public async Task<IList<ProductOverride>> GetProductOverridesByConditionIdAsync(int conditionId)
        {
            return (await GetProductOverridesAsync()).Where(x => x.ConditionId == conditionId).ToList();
        }

        public async Task<ProductOverride> GetProductOverrideByIdAsync(int id)
        {
            return (await GetProductOverridesAsync()).FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Returns the first override for the pair, or null. This is the lookup the create and
        /// delete by pair methods rely on.
        /// </summary>
        public async Task<ProductOverride> GetProductOverrideByConditionAndProductIdsAsync(int conditionId, int productId)
        {
            return (await GetProductOverridesAsync())
                .FirstOrDefault(po => po.ConditionId == conditionId && po.ProductId == productId);
        }

        public async Task InsertProductOverrideAsync(ProductOverride productOverride)
        {
            if (productOverride != null)
            {
                await _productOverrideRepository.InsertAsync(productOverride);

                await _eventPublisher.EntityInsertedAsync(productOverride);
            }
        }

        /// <summary>
        /// Creates an override for the pair only when none exists yet. An existing override is left
        /// untouched, including its ProductState. A new one starts as Include.
        /// </summary>
        public async Task CreateUpdateProductOverrideAsync(int conditionId, int productId)
        {
            var productOverride = await GetProductOverrideByConditionAndProductIdsAsync(conditionId, productId);

            if (productOverride != null)
            {
                return;
            }

            var prodOver = new ProductOverride() { ConditionId = conditionId, ProductId = productId, ProductState = OverrideState.Include };

            await _productOverrideRepository.InsertAsync(prodOver);

            await this._eventPublisher.EntityInsertedAsync(prodOver);
        }

        public async Task UpdateProductOverrideAsync(ProductOverride productOverride)
        {
            if (productOverride != null)
            {
                await _productOverrideRepository.UpdateAsync(productOverride);

                await _eventPublisher.EntityUpdatedAsync(productOverride);
            }
        }

        /// <summary>
        /// Looks the override up by Id through the repository's Table query. An id that is not
        /// found deletes nothing and publishes nothing.
        /// </summary>
        public async Task DeleteProductOverrideAsync(int id)
        {
            var productOverride = _productOverrideRepository.Table.FirstOrDefault(x => x.Id == id);

            if (productOverride != null)
            {
                await _productOverrideRepository.DeleteAsync(productOverride);

                await _eventPublisher.EntityDeletedAsync(productOverride);
            }
        }

        /// <summary>
        /// Deletes the first override matching the condition and product pair. No match means no
        /// change.
        /// </summary>
        public async Task DeleteProductOverrideAsync(int conditionId, int productId)
        {
            var productOverride = await GetProductOverrideByConditionAndProductIdsAsync(conditionId, productId);

            if (productOverride != null)
            {
                await _productOverrideRepository.DeleteAsync(productOverride);

                await _eventPublisher.EntityDeletedAsync(productOverride);
            }
        }

        private async Task<IList<ProductOverride>> GetProductOverridesAsync()
        {
            var productOverrides = await _productOverrideRepository.GetAllAsync(query =>
            {
                return from po in query
                       select po;
            }, getCacheKey => null);

            return productOverrides;
        }

        /// <summary>
        /// Loads every customer override and keeps those for the given condition. Overrides are
        /// looked up by the pair of condition id and customer id.
        /// </summary>
        public async Task<IList<CustomerOverride>> GetCustomerOverridesByConditionIdAsync(int conditionId)
        {
            return (await GetCustomerOverridesAsync()).Where(co => co.ConditionId == conditionId).ToList();
        }

        public async Task<CustomerOverride> GetCustomerOverrideByIdAsync(int id)
        {
            return (await GetCustomerOverridesAsync()).FirstOrDefault(x => x.Id == id);
        }

        public async Task<CustomerOverride> GetCustomerOverrideByConditionAndCustomerIdsAsync(
            int conditionId,
            int customerId)
        {
            return (await GetCustomerOverridesAsync())
                .FirstOrDefault(co => co.ConditionId == conditionId && co.CustomerId == customerId);
        }

        public async Task InsertCustomerOverrideAsync(CustomerOverride customerOverride)
        {
            if (customerOverride != null)
            {
                await _customerOverrideRepository.InsertAsync(customerOverride);

                await _eventPublisher.EntityInsertedAsync(customerOverride);
            }
        }

        public async Task UpdateCustomerOverrideAsync(CustomerOverride customerOverride)
        {
            if (customerOverride != null)
            {
                await _customerOverrideRepository.UpdateAsync(customerOverride);

                await _eventPublisher.EntityUpdatedAsync(customerOverride);
            }
        }

        /// <summary>
        /// Mirrors the product version: an existing pair is left unchanged, and a new override is
        /// created with OverrideState Include.
        /// </summary>
        public async Task CreateUpdateCustomerOverrideAsync(int conditionId, int customerId)
        {
            var customerOverride = await GetCustomerOverrideByConditionAndCustomerIdsAsync(conditionId, customerId);

            if (customerOverride != null)
            {
                return;
            }

            var newCustomerOverride = new CustomerOverride()
            {
                ConditionId = conditionId,
                CustomerId = customerId,
                OverrideState = OverrideState.Include
            };

            await _customerOverrideRepository.InsertAsync(newCustomerOverride);

            await this._eventPublisher.EntityInsertedAsync(newCustomerOverride);
        }

        /// <summary>
        /// Removes only the first match for the pair, found through the in-memory lookup.
        /// </summary>
        public async Task DeleteCustomerOverrideAsync(int conditionId, int customerId)
        {
            var customerOverride = await GetCustomerOverrideByConditionAndCustomerIdsAsync(conditionId, customerId);

            if (customerOverride != null)
            {
                await _customerOverrideRepository.DeleteAsync(customerOverride);

                await _eventPublisher.EntityDeletedAsync(customerOverride);
            }
        }

        /// <summary>
        /// Looks the override up by Id through the Table query, as the product version does. An
        /// unknown id deletes nothing.
        /// </summary>
        public async Task DeleteCustomerOverrideAsync(int id)
        {
            var customerOverride = _customerOverrideRepository.Table.FirstOrDefault(x => x.Id == id);

            if (customerOverride != null)
            {
                await _customerOverrideRepository.DeleteAsync(customerOverride);

                await _eventPublisher.EntityDeletedAsync(customerOverride);
            }
        }

        private async Task<IList<CustomerOverride>> GetCustomerOverridesAsync()
        {
            var customerOverrides = await this._customerOverrideRepository.GetAllAsync(query =>
            {
                return from co in query
                       select co;
            }, getCacheKey => null);

            return customerOverrides;
        }

        /// <summary>
        /// Clones the condition linked to one entity, including its groups, statements and
        /// overrides, and links the clone to another entity of the same type.
        /// </summary>
        public async Task CopyConditionAsync(EntityType entityType, int originalEntityId, int newEntityId)
        {
            // isActive is left at false, so an inactive condition is copied too. An entity with no
            // link throws NullReferenceException before anything is written.
            var condition = await GetConditionByEntityTypeAndEntityIdAsync(entityType, originalEntityId);

            if (condition == null)
            {
                throw new System.NullReferenceException("There is no condition for that entity.");
            }

            // Only Name and Active are carried over, and the copy gets its own new Id when
            // inserted.
            var conditionCopy = new Condition()
            {
                Name = condition.Name,
                Active = condition.Active
            };

            // The copy must be inserted before the link and the groups, because both read
            // conditionCopy.Id.
            await CreateConditionAsync(conditionCopy);

            var entityCondition = new EntityCondition()
            {
                ConditionId = conditionCopy.Id,
                EntityType = entityType,
                EntityId = newEntityId
            };

            // The new link is written through the entity-condition service. The cached per-type
            // map in this class is not refreshed here.
            await _entityConditionService.InsertEntityConditionAsync(entityCondition);

            var conditionGroups = await GetConditionGroupsByConditionAsync(condition.Id);

            foreach (var conditionGroup in conditionGroups)
            {
                // The group copy carries no data from the source. CreateConditionGroupAsync fills
                // in its ConditionId.
                var conditionGroupCopy = new ConditionGroup();

                // The id overload looks the copied condition up again before inserting the group.
                await CreateConditionGroupAsync(conditionCopy.Id, conditionGroupCopy);

                // Statements are read from the source group, using the source group's Id, not the
                // copy's.
                var conditionStatements = await GetConditionStatementsByConditionGroupAsync(conditionGroup.Id);

                foreach (var conditionStatement in conditionStatements)
                {
                    // Four fields are copied. ConditionGroupId is set by the create call from the
                    // new group.
                    var conditionStatementCopy = new ConditionStatement()
                    {
                        ConditionType = conditionStatement.ConditionType,
                        ConditionProperty = conditionStatement.ConditionProperty,
                        OperatorType = conditionStatement.OperatorType,
                        Value = conditionStatement.Value
                    };

                    // This reads conditionGroupCopy.Id after the group insert, so it relies on the
                    // insert having filled in the new group's Id.
                    await CreateConditionStatementAsync(conditionGroupCopy.Id, conditionStatementCopy);
                }
            }

            // Product overrides keep their ProductId and ProductState but point at the copied
            // condition.
            var productOverrides = await GetProductOverridesByConditionIdAsync(condition.Id);

            foreach (var productOverride in productOverrides)
            {
                var productOverrideCopy = new ProductOverride()
                {
                    ConditionId = conditionCopy.Id,
                    ProductId = productOverride.ProductId,
                    ProductState = productOverride.ProductState
                };

                await InsertProductOverrideAsync(productOverrideCopy);
            }

            // Customer overrides are copied the same way, keeping CustomerId and OverrideState
            // under the new ConditionId.
            var customerOverrides = await GetCustomerOverridesByConditionIdAsync(condition.Id);
            foreach (var customerOverride in customerOverrides)
            {
                var customerOverrideCopy = new CustomerOverride()
                {
                    ConditionId = conditionCopy.Id,
                    CustomerId = customerOverride.CustomerId,
                    OverrideState = customerOverride.OverrideState
                };

                await InsertCustomerOverrideAsync(customerOverrideCopy);
            }
        }
    }
}
