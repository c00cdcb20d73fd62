/*
 * Defines the operators, input controls and selectable values for customer conditions. Email and
 * UserName are free-text properties with the four string operators and no value delegate, so their
 * value lookup returns an empty list. The two role properties allow only EqualTo and list every
 * customer role in a dropdown. IsLoggedIn offers the equality pair against fixed True and False
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Customers;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class CustomerConditionTypeModelBuilder : BaseConditionTypeModelBuilder<CustomerConditionProperty>
    {
        private ICustomerService _customerService;

        private ICustomerService CustomerService => _customerService ?? (_customerService = EngineContext.Current.Resolve<ICustomerService>());

        protected override async Task CreateOperatorsAsync()
        {
            var equalOperators = await this.OperatorTypeModelBuilder.EqualOperatorAsync();
            var booleanOperators = await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();
            var userInputOperators = await this.OperatorTypeModelBuilder.StringOperatorsAsync();

            // Email and UserName share one list instance, and IsInRole and IsNotInRole share
            // another. Changing one property's operators therefore changes its partner's too.
            this.ConditionPropertyToOperators.Add(CustomerConditionProperty.Email, userInputOperators);
            this.ConditionPropertyToOperators.Add(CustomerConditionProperty.UserName, userInputOperators);
            this.ConditionPropertyToOperators.Add(CustomerConditionProperty.IsInRole, equalOperators);
            this.ConditionPropertyToOperators.Add(CustomerConditionProperty.IsNotInRole, equalOperators);
            this.ConditionPropertyToOperators.Add(CustomerConditionProperty.IsLoggedIn, booleanOperators);
        }

        protected override void CreateValuesType()
        {
            // The keys match the operator keys above. A property left out here is reported as
            // Default by the base class.
            this.ConditionPropertyToValueType.Add(CustomerConditionProperty.Email, ConditionPropertyValueType.Textbox);
            this.ConditionPropertyToValueType.Add(CustomerConditionProperty.UserName, ConditionPropertyValueType.Textbox);
            this.ConditionPropertyToValueType.Add(CustomerConditionProperty.IsInRole, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(CustomerConditionProperty.IsNotInRole, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(CustomerConditionProperty.IsLoggedIn, ConditionPropertyValueType.Dropdown);
        }

        protected override void CreateDelegates()
        {
            // Both role delegates ignore the input term and return every role, mapping the role Id
            // to a string Value. The true argument is passed to the customer service unchanged.
            this.ConditionPropertyToValues.Add(CustomerConditionProperty.IsInRole, async inputTerm =>
            {
                return (await this.CustomerService.GetAllCustomerRolesAsync(true)).Select(x =>
                    new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    }).ToList();
            });

            this.ConditionPropertyToValues.Add(CustomerConditionProperty.IsNotInRole, async inputTerm =>
            {
                return (await CustomerService.GetAllCustomerRolesAsync(true)).Select(x =>
                    new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    }).ToList();
            });

            // This lambda is not async; it returns the Task from GetBooleanValuesAsync directly.
            this.ConditionPropertyToValues.Add(CustomerConditionProperty.IsLoggedIn, inputTerm =>
            {
                return this.GetBooleanValuesAsync();
            });
        }

        private async Task<IList<ConditionValueModel>> GetBooleanValuesAsync()
        {
            // Text and Value are the framework strings "True" and "False", not localized labels,
            // so Value can be read back with bool.Parse.
            return await Task.FromResult(new List<ConditionValueModel>
            {
                new ConditionValueModel
                {
                    Text = bool.TrueString,
                    Value = bool.TrueString
                },
                new ConditionValueModel
                {
                    Text = bool.FalseString,
                    Value = bool.FalseString
                }
            });
        }
    }
}
