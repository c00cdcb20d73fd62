/*
 * Evaluates customer-kind condition statements and per-customer overrides for ConditionChecker.
 * Overrides come from a stored include or exclude record for the condition and customer.
 * Statements select an operator from the statement's operator type and then apply it to one
 * customer property: email, username, logged-in state, or role membership. Customer and condition
 * data are resolved lazily from the engine container.
 */
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Infrastructure;
using Nop.Services.Customers;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class CustomerConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Customer
    {
        private IOperatorFactory _operatorFactory;
        private ICustomerService _customerService;
        /// <summary>
        /// Set by each CheckStatementAsync call before it dispatches, and read by the private Check
        /// helpers, which therefore must not be called on their own first.
        /// </summary>
        private IOperator _operator;
        private IConditionService _conditionService;

        private IOperatorFactory OperatorFactory
        {
            get
            {
                if (this._operatorFactory == null)
                {
                    // Created on first use and reused for later statements.
                    this._operatorFactory = new OperatorFactory();
                }

                return this._operatorFactory;
            }
        }

        private IConditionService ConditionService
        {
            get
            {
                return this._conditionService ?? (this._conditionService = EngineContext.Current.Resolve<IConditionService>());
            }
        }

        private ICustomerService CustomerService
        {
            get
            {
                return this._customerService ?? (this._customerService = EngineContext.Current.Resolve<ICustomerService>());
            }
        }

        /// <summary>
        /// Include maps to true and Exclude to false. A missing override record, or any other
        /// state, gives null, so ConditionChecker moves on to the group evaluation. The entity is
        /// cast without a check, since ConditionChecker only routes customers here.
        /// </summary>
        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            var customer = entity as Customer;

            bool? checkOverrides = null;

            var conditionOverride = await this.ConditionService.GetCustomerOverrideByConditionAndCustomerIdsAsync(condition.Id, customer.Id);
            if (conditionOverride != null)
            {
                if (conditionOverride.OverrideState == OverrideState.Exclude)
                {
                    checkOverrides = false;
                }
                else if (conditionOverride.OverrideState == OverrideState.Include)
                {
                    checkOverrides = true;
                }
            }

            return checkOverrides;
        }

        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            // Rejects statements of other kinds, because ConditionProperty values are only
            // meaningful against the customer property enum.
            if (conditionStatement.ConditionType != ConditionType.Customer)
            {
                throw new System.ArgumentException("Condition type is not a customer");
            }

            var customer = entity as Customer;

            this._operator = this.OperatorFactory.CreateOperator(conditionStatement);

            var targetValue = conditionStatement.Value;

            // Dispatches on the numeric property. A property not listed here makes the statement
            // fail.
            if (conditionStatement.ConditionProperty == (int)CustomerConditionProperty.Email)
            {
                return this.CheckEmail(customer, targetValue);
            }
            else if (conditionStatement.ConditionProperty == (int)CustomerConditionProperty.UserName)
            {
                return this.CheckUserName(customer, targetValue);
            }
            else if (conditionStatement.ConditionProperty == (int)CustomerConditionProperty.IsLoggedIn)
            {
                return await this.CheckIsLoggedInAsync(customer, targetValue);
            }
            else if (conditionStatement.ConditionProperty == (int)CustomerConditionProperty.IsInRole)
            {
                return await this.CheckIsInRoleAsync(customer, targetValue);
            }
            else if (conditionStatement.ConditionProperty == (int)CustomerConditionProperty.IsNotInRole)
            {
                return await this.CheckIsNotInRoleAsync(customer, targetValue);
            }

            return false;
        }

        private bool CheckEmail(Customer customer, string value)
        {
            // A missing or empty email fails the statement without consulting the operator. The
            // statement value is passed first and the customer's value second.
            if ((customer.Email == null) || (string.IsNullOrEmpty(customer.Email)))
            {
                return false;
            }

            return this._operator.Match(value, customer.Email);
        }

        private bool CheckUserName(Customer customer, string value)
        {
            if ((customer.Username == null) || (string.IsNullOrEmpty(customer.Username)))
            {
                return false;
            }

            return this._operator.Match(value, customer.Username);
        }

        private async Task<bool> CheckIsLoggedInAsync(Customer customer, string value)
        {
            // Logged in means not a guest. The flag is compared as the text of bool.ToString(), so
            // a registered customer yields "True" and an EqualTo statement needs the value "True"
            // to match.
            var valueAsString = (!(await this.CustomerService.IsGuestAsync(customer))).ToString();

            return this._operator.Match(value, valueAsString);
        }

        private async Task<bool> CheckIsInRoleAsync(Customer customer, string value)
        {
            bool isInRole = false;

            // ORs the operator over the Ids of every role. A customer with no roles is never in a
            // role, and the non-short-circuit | runs the operator for every role.
            foreach(var customerRole in  await this.CustomerService.GetCustomerRolesAsync(customer))
            {
                isInRole = isInRole | this._operator.Match(value, customerRole.Id.ToString());
            }

            return isInRole;
        }

        private async Task<bool> CheckIsNotInRoleAsync(Customer customer, string value)
        {
            // True only if no role Id matches, and true for a customer with no roles. Example:
            // roles 1 and 3 with EqualTo "3" give true, then false, so the result is false.
            bool isNotInRole = true;

            foreach(var customerRole in  await this.CustomerService.GetCustomerRolesAsync(customer))
            {
                isNotInRole = isNotInRole & !this._operator.Match(value, customerRole.Id.ToString());
            }

            return isNotInRole;
        }
    }
}
