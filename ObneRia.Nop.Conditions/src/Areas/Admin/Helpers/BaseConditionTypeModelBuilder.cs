/*
 * Supplies the shared lookup logic behind the admin condition editors, keyed by a builder's own
 * enum T of condition properties. The constructor fills three dictionaries by calling the three
 * abstract hooks in a fixed order: allowed operators, the value input control, and a delegate that
 * fetches selectable values. The public getters take a property as an int from the UI and convert
 * it back to T. A property a builder did not register falls back to Default or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using ObneRia.Nop.Conditions.Areas.Admin.Delegates;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    /// <summary>
    /// T must be an enum type. Enum.Parse and Enum.GetValues below throw for any other struct.
    /// </summary>
    public abstract class BaseConditionTypeModelBuilder<T> : IConditionTypeModelBuilder
        where T : struct
    {
        private ILocalizationService _localizationService;
        private IOperatorTypeModelBuilder _operatorTypeModelBuilder;

        /// <summary>
        /// Both services are created on first access and then cached in their fields. The
        /// localization service comes from the engine container, and the operator builder is
        /// constructed directly.
        /// </summary>
        protected ILocalizationService LocalizationService => _localizationService ?? (_localizationService = EngineContext.Current.Resolve<ILocalizationService>());

        protected IOperatorTypeModelBuilder OperatorTypeModelBuilder => _operatorTypeModelBuilder ?? (_operatorTypeModelBuilder = new OperatorTypeModelBuilder());

        /// <summary>
        /// Filled once at construction, so operator labels are localized then, not per request. The
        /// stored list itself is returned, so a caller that mutates it changes it for later calls.
        /// </summary>
        protected readonly IDictionary<T, IList<ConditionOperatorModel>> ConditionPropertyToOperators = new Dictionary<T, IList<ConditionOperatorModel>>();

        // Here we need to store the value type of the specific condition
        protected readonly IDictionary<T, ConditionPropertyValueType> ConditionPropertyToValueType = new Dictionary<T, ConditionPropertyValueType>();

        // Here we will store the values of the specific condition property
        protected readonly IDictionary<T, GetValuesAsync> ConditionPropertyToValues = new Dictionary<T, GetValuesAsync>();

        protected BaseConditionTypeModelBuilder()
        {
            // Blocks until the operators are built, then runs the other two hooks. All three
            // overrides run before the derived constructor body, so they must not rely on anything
            // that body sets.
            this.CreateOperatorsAsync().Wait();
            this.CreateValuesType();
            this.CreateDelegates();
        }

        public virtual ConditionPropertyValueType GetConditionPropertyValueType(int conditionProperty)
        {
            // Enum.Parse accepts a numeric string even with no named member. For example, 99
            // parses, misses the dictionary and yields Default rather than throwing.
            T propertyType = (T)Enum.Parse(typeof(T), conditionProperty.ToString());
            if (!this.ConditionPropertyToValueType.ContainsKey(propertyType))
            {
                return ConditionPropertyValueType.Default;
            }

            return this.ConditionPropertyToValueType[propertyType];
        }

        public virtual async Task<IList<ConditionOperatorModel>> GetConditionPropertyOperatorsAsync(int conditionProperty)
        {
            T propertyType = (T)Enum.Parse(typeof(T), conditionProperty.ToString());
            if (!this.ConditionPropertyToOperators.ContainsKey(propertyType))
            {
                return new List<ConditionOperatorModel>();
            }

            return await Task.FromResult(this.ConditionPropertyToOperators[propertyType]);
        }

        public virtual async Task<IList<ConditionValueModel>> GetConditionPropertyValuesAsync(int conditionProperty, string searchTerm)
        {
            T propertyType = (T)Enum.Parse(typeof(T), conditionProperty.ToString());
            if (!this.ConditionPropertyToValues.ContainsKey(propertyType))
            {
                return new List<ConditionValueModel>();
            }

            // The search term goes to the registered delegate unchanged, and that delegate decides
            // whether to filter by it.
            return await this.ConditionPropertyToValues[propertyType](searchTerm);
        }

        public virtual async Task<IList<ConditionPropertyModel>> GetConditionTypePropertiesAsync(IList<int> availableConditionProperties)
        {
            IList<ConditionPropertyModel> conditionProperties = new List<ConditionPropertyModel>();
            foreach (T conditionProp in Enum.GetValues(typeof(T)))
            {
                // Goes through dynamic to get the member's underlying integer. For example, a
                // member declared as 3 gives 3.
                var conditionProperty = (int)(dynamic)Convert.ChangeType(conditionProp, typeof(T));

                // Members with value 0 or below are never offered. Output follows Enum.GetValues
                // order, which is ascending by value, not the order of the input list.
                if (availableConditionProperties.Contains(conditionProperty) && conditionProperty > 0)
                {
                    conditionProperties.Add(new ConditionPropertyModel
                    {
                        ConditionPropertyValue = conditionProperty,
                        ConditionPropertyText = await LocalizationService.GetLocalizedEnumAsync(conditionProp)
                    });
                }
            }

            return conditionProperties;
        }

        /// <summary>
        /// Each hook fills its dictionary with Add, which throws on a duplicate key and so fails
        /// the constructor.
        /// </summary>
        protected abstract Task CreateOperatorsAsync();

        protected abstract void CreateValuesType();

        protected abstract void CreateDelegates();
    }
}
