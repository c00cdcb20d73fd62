/*
 * Builds the localized operator lists that the condition type builders attach to their properties.
 * Each method creates a fresh list per call, pairing an OperatorType's integer value with its
 * localized enum label. The label lookups are awaited one after another, so each list's order is
 * fixed. The localization service is resolved from the engine container on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class OperatorTypeModelBuilder : IOperatorTypeModelBuilder
    {
        private IWorkContext _workContext;
        private ILocalizationService _localizationService;

        private IWorkContext WorkContext => _workContext ?? (_workContext = EngineContext.Current.Resolve<IWorkContext>());

        private ILocalizationService LocalizationService => _localizationService ?? (_localizationService = EngineContext.Current.Resolve<ILocalizationService>());

        /// <summary>
        /// Returns EqualTo then NotEqualTo. The category, manufacturer and IsLoggedIn conditions
        /// use this for values picked from a list.
        /// </summary>
        public async Task<List<ConditionOperatorModel>> BooleanOperatorsAsync()
        {
            var booleanOperators = new List<ConditionOperatorModel>();
            booleanOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.EqualTo,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.EqualTo)
            });

            booleanOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.NotEqualTo,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.NotEqualTo)
            });

            return booleanOperators;
        }

        /// <summary>
        /// Returns only EqualTo. The role conditions use it, expressing negation through the
        /// separate IsNotInRole property.
        /// </summary>
        public async Task<List<ConditionOperatorModel>> EqualOperatorAsync()
        {
            var equalOperators = new List<ConditionOperatorModel>();
            equalOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.EqualTo,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.EqualTo)
            });

            return equalOperators;
        }

        public async Task<List<ConditionOperatorModel>> AllNumericOperatorsAsync()
        {
            var allNumericOperators = new List<ConditionOperatorModel>();
            // Walks every OperatorType member in ascending value order and drops only Contains and
            // DoesNotContain. Any member added to OperatorType therefore appears here as well.
            foreach (OperatorType operatorType in Enum.GetValues(typeof(OperatorType)))
            {
                if (operatorType != OperatorType.Contains && operatorType != OperatorType.DoesNotContain)
                {
                    allNumericOperators.Add(new ConditionOperatorModel
                    {
                        OperatorTypeValue = (int)operatorType,
                        OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(operatorType)
                    });
                }
            }

            return allNumericOperators;
        }

        public async Task<List<ConditionOperatorModel>> StringOperatorsAsync()
        {
            // Returns EqualTo, NotEqualTo, Contains and DoesNotContain in that order, a superset
            // of the boolean pair. The customer builder uses it for Email and UserName text input.
            var userInputOperators = new List<ConditionOperatorModel>();
            userInputOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.EqualTo,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.EqualTo)
            });

            userInputOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.NotEqualTo,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.NotEqualTo)
            });

            userInputOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.Contains,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.Contains)
            });

            userInputOperators.Add(new ConditionOperatorModel
            {
                OperatorTypeValue = (int)OperatorType.DoesNotContain,
                OperatorTypeText = await LocalizationService.GetLocalizedEnumAsync(OperatorType.DoesNotContain)
            });

            return userInputOperators;
        }
    }
}
