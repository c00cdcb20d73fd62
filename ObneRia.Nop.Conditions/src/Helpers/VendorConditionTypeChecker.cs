/*
 * Evaluates a vendor condition statement: it rejects non-Vendor statement types, builds an
 * operator for the statement, and supports only the Name property, which compares the statement
 * value with the vendor's Id as invariant text. Any other property gives false, and there are
 * never overrides.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class VendorConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Vendor
    {
        #region Fields

        private IOperatorFactory _operatorFactory;
        private IOperator _operator;

        #endregion

        #region Properties

        private IOperatorFactory OperatorFactory
        {
            get
            {
                return this._operatorFactory ?? (this._operatorFactory = new OperatorFactory());
            }
        }

        #endregion
        
        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            await Task.CompletedTask;
            return null;
        }

        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            if (conditionStatement.ConditionType != ConditionType.Vendor)
            {
                throw new ArgumentException("Condition type is not a vendor");
            }

            var vendor = entity as Vendor;

            // The operator is stored in a field because CheckName reads it from there, so it must
            // be set before that call.
            _operator = this.OperatorFactory.CreateOperator(conditionStatement);

            var value = conditionStatement.Value;
            if (conditionStatement.ConditionProperty == (int)VendorConditionProperty.Name)
            {
                return this.CheckName(vendor, value); 
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// The statement value is the left operand and the vendor Id the right. The vendor is not
        /// null-checked, so entity must be a Vendor.
        /// </summary>
        private bool CheckName(Vendor vendor, string value)
        {
            return _operator.Match(value, vendor.Id.ToString(CultureInfo.InvariantCulture));
        }
    }
}
