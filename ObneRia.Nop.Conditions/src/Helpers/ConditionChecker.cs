/*
 * Decides whether a condition holds for a set of entities (customer, product, category and so on)
 * by sending each entity to a per-type checker. Evaluation runs in three stages. First, per-entity
 * overrides: if any checker reports one, that result is returned at once. Next, a default group
 * whose first statement's value is "Pass" makes the condition pass. Otherwise the remaining groups
 * are tried: a group passes when all of its statements pass, and the condition passes when any
 * group passes. Condition data is read through IConditionService, resolved lazily from the engine
 * container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Topics;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Domain.FakeEntity;
using ObneRia.Nop.Conditions.Services;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class ConditionChecker : IConditionChecker
    {
        /// <summary>
        /// Keyed by entity kind. ConditionType.Default has no entry, so entities that
        /// GetConditionType cannot classify get no checker and are skipped.
        /// </summary>
        private Dictionary<ConditionType, IConditionTypeChecker<BaseEntity>> _conditionTypeToChecker;
        private ILocalizationService _localizationService;
        private IConditionService _conditionService;

        public ConditionChecker()
        {
            // Each checker is created once per ConditionChecker and reused for every call on this
            // instance.
            this._conditionTypeToChecker = new Dictionary<ConditionType, IConditionTypeChecker<BaseEntity>>();

            this._conditionTypeToChecker.Add(ConditionType.Customer, new CustomerConditionTypeChecker<Customer>());
            this._conditionTypeToChecker.Add(ConditionType.Manufacturer, new ManufacturerConditionTypeChecker<Manufacturer>());
            this._conditionTypeToChecker.Add(ConditionType.Category, new CategoryConditionTypeChecker<Category>());
            this._conditionTypeToChecker.Add(ConditionType.Product, new ProductConditionTypeChecker<Product>());
            this._conditionTypeToChecker.Add(ConditionType.ProductSpecification, new ProductSpecificationConditionTypeChecker<ProductSpecification>());
            this._conditionTypeToChecker.Add(ConditionType.Topic, new TopicConditionTypeChecker<Topic>());
            this._conditionTypeToChecker.Add(ConditionType.Vendor, new VendorConditionTypeChecker<Vendor>());
        }

        private ILocalizationService LocalizationService
        {
            get
            {
                // Resolved from the engine container on first access and then cached in the field.
                return this._localizationService ?? (this._localizationService = EngineContext.Current.Resolve<ILocalizationService>());
            }
        }

        private IConditionService ConditionService
        {
            get
            {
                // Resolved lazily like LocalizationService, so constructing ConditionChecker needs
                // no container.
                return this._conditionService ?? (this._conditionService = EngineContext.Current.Resolve<IConditionService>());
            }
        }

        public async Task<bool> CheckAsync(Condition condition, IList<BaseEntity> entities)
        {
            // Null means no entity reported an override; true or false means overrides decide the
            // result.
            bool? overridesState = null;

            foreach(var entity in entities)
            {
                var conditionType = this.GetConditionType(entity);
                var checker = this.GetChecker(conditionType);

                if (checker != null)
                {
                    var checkOverridesResult = await checker.CheckOverridesAsync(condition, entity);

                    if (checkOverridesResult.HasValue)
                    {
                        if (!overridesState.HasValue)
                        {
                            overridesState = true;
                        }

                        // Any false wins and stays false. Example: overrides true, null, true give
                        // true; overrides true, false, true give true, then false, then false.
                        overridesState = checkOverridesResult.Value ? overridesState : false;
                    }
                }
            }

            // An override settles the result outright, so neither the default group nor any other
            // group is consulted.
            if (overridesState.HasValue)
            {
                return overridesState.Value;
            }

            var defaultGroup = await this.ConditionService.GetDefaultConditionGroupByConditionAsync(condition.Id);
            if (defaultGroup != null)
            {
                // Only the first statement of the default group is read, and only the literal
                // value "Pass" triggers an immediate true; any other value falls through to normal
                // group evaluation.
                var defaultStatement = (await this.ConditionService.GetConditionStatementsByConditionGroupAsync(defaultGroup.Id)).FirstOrDefault();
                if (defaultStatement != null && defaultStatement.Value == "Pass")
                {
                    return true;
                }
            }

            var conditionMatch = false;
            var conditionGroups = await this.ConditionService.GetConditionGroupsByConditionAsync(condition.Id);
            // The default group is excluded because it was handled above. Groups are ORed and the
            // loop stops at the first match; with no groups the result stays false.
            foreach(var conditionGroup in conditionGroups.Where(x => defaultGroup == null || !(x.Id == defaultGroup.Id)))
            {
                conditionMatch = await this.CheckGroupAsync(conditionGroup, entities);

                if (conditionMatch)
                {
                    break;
                }
            }

            return conditionMatch;
        }

        /// <summary>
        /// ANDs every statement in the group and stops at the first failure. A group with no
        /// statements counts as not matching rather than vacuously true.
        /// </summary>
        private async Task<bool> CheckGroupAsync(ConditionGroup group, IList<BaseEntity> entities)
        {
            var statements = await this.ConditionService.GetConditionStatementsByConditionGroupAsync(group.Id);
            if (statements.Count == 0)
            {
                return false;
            }

            var conditionGroupResult = true;

            foreach(var statement in statements)
            {
                var statementMatch = await this.CheckStatementAsync(statement, entities);
                if (!statementMatch)
                {
                    conditionGroupResult = false;
                    break;
                }
            }

            return conditionGroupResult;
        }

        /// <summary>
        /// The type tests run in order and the first match wins, so an entity that passes more than
        /// one test is classified by the earliest.
        /// </summary>
        private ConditionType GetConditionType(BaseEntity entity)
        {
            if (entity is Customer)
            {
                return ConditionType.Customer;
            }

            if (entity is Manufacturer)
            {
                return ConditionType.Manufacturer;
            }

            if (entity is Category)
            {
                return ConditionType.Category;
            }

            if (entity is Product)
            {
                return ConditionType.Product;
            }

            if (entity is ProductSpecification)
            {
                return ConditionType.ProductSpecification;
            }

            if (entity is Topic)
            {
                return ConditionType.Topic;
            }

            if (entity is Vendor)
            {
                return ConditionType.Vendor;
            }

            return ConditionType.Default;
        }

        private async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, IList<BaseEntity> entities)
        {
            var result = false;

            // Only the first entity of the statement's kind is tested. If the list holds no entity
            // of that kind, the statement fails, which in turn fails its whole group.
            var entity = entities.FirstOrDefault(x => conditionStatement.ConditionType == this.GetConditionType(x));
            if (entity != null)
            {
                var checker = this.GetChecker(conditionStatement.ConditionType);

                if (checker != null)
                {
                    result = await checker.CheckStatementAsync(conditionStatement, entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for kinds without a registered checker, and callers treat that as no
        /// result.
        /// </summary>
        private IConditionTypeChecker<BaseEntity> GetChecker(ConditionType conditionType)
        {
            if (this._conditionTypeToChecker.ContainsKey(conditionType))
            {
                return this._conditionTypeToChecker[conditionType];
            }

            return null;
        }
    }
}
