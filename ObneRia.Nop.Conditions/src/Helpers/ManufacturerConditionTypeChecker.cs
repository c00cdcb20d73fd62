/*
 * Evaluates manufacturer-kind statements for ConditionChecker. It has no overrides, and it handles
 * only the Name property by applying the operator chosen from the statement's operator type; any
 * other property fails.
 */
using System.Globalization;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class ManufacturerConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Manufacturer
    {
        private IOperatorFactory _operatorFactory;
        private IOperator _operator;

        private IOperatorFactory OperatorFactory
        {
            get
            {
                if (this._operatorFactory == null)
                {
                    this._operatorFactory = new OperatorFactory();
                }

                return this._operatorFactory;
            }
        }

        /// <summary>
        /// Always null, so a manufacturer entity never decides a condition through the override
        /// stage of ConditionChecker.
        /// </summary>
        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            await Task.CompletedTask;

            return null;
        }

        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            // Rejects statements of other kinds, as in the customer checker.
            if (conditionStatement.ConditionType != ConditionType.Manufacturer)
            {
                throw new System.ArgumentException("Condition type is not a manufacturer");
            }

            var manufacturer = entity as Manufacturer;

            this._operator = this.OperatorFactory.CreateOperator(conditionStatement);

            var targetValue = conditionStatement.Value;

            if (conditionStatement.ConditionProperty == (int)ManufacturerConditionProperty.Name)
            {
                return this.CheckName(manufacturer, targetValue);
            }

            // Any property other than Name makes the statement fail.
            return await Task.FromResult(false);
        }

        private bool CheckName(Manufacturer manufacturer, string value)
        {
            return this._operator.Match(value, manufacturer.Id.ToString(CultureInfo.InvariantCulture));
        }
    }
}
