/*
 * Evaluates category condition statements against an entity. CheckStatementAsync rejects
 * non-category statements, casts the entity to Category, asks a lazily built factory for an
 * operator and stores it in a field, then dispatches on the statement's property. CheckName reads
 * that stored operator, so it must run after CheckStatementAsync sets it.
 */
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Conditions.Domain;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Nop.Core;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class CategoryConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Category
    {
        #region Fields
        private IOperatorFactory _operatorFactory;
        /// <summary>
        /// Overwritten on every CheckStatementAsync call.
        /// </summary>
        private IOperator _operator;
        #endregion

        #region Properties
        private IOperatorFactory OperatorFactory
        {
            get
            {
                // The factory is built on first access and reused afterwards.
                return this._operatorFactory ?? (this._operatorFactory = new OperatorFactory());
            }
        }
        #endregion

        #region Methods

        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            await Task.CompletedTask;

            // Every condition yields null here, meaning no override result.
            return null;
        }

        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            if (conditionStatement.ConditionType != ConditionType.Category)
            {
                throw new ArgumentException("Condition type is not a category");
            }

            var category = entity as Category;

            this._operator = this.OperatorFactory.CreateOperator(conditionStatement);
            var value = conditionStatement.Value;

            switch (conditionStatement.ConditionProperty)
            {
                // The Name property compares the statement value with the category Id formatted in
                // invariant culture, so Id 42 becomes "42".
                case (int)CategoryConditionProperty.Name:
                    return this.CheckName(category, value);
                default:
                    // Any other property is treated as not matching.
                    return await Task.FromResult(false);
            }
        }

        private bool CheckName(Category category, string value)
        {
            return this._operator.Match(value, category.Id.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
