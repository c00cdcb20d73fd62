/*
 * Evaluates a topic condition statement: it rejects non-Topic statement types, builds an operator
 * for the statement, and supports only the SystemName property, which compares the statement value
 * with the topic's Id as invariant text. Any other property gives false, and there are never
 * overrides.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Topics;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class TopicConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Topic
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
            if (conditionStatement.ConditionType != ConditionType.Topic)
            {
                throw new ArgumentException("Condition type is not a topic");
            }

            var topic = entity as Topic;

            // The operator is stored in a field because CheckSystemName reads it from there, so it
            // must be set before that call.
            _operator = this.OperatorFactory.CreateOperator(conditionStatement);

            var value = conditionStatement.Value;
            if (conditionStatement.ConditionProperty == (int)TopicConditionProperty.SystemName)
            {
                return this.CheckSystemName(topic, value);
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// The statement value is the left operand and the topic Id the right. The topic is not
        /// null-checked, so entity must be a Topic.
        /// </summary>
        private bool CheckSystemName(Topic topic, string value)
        {
            return _operator.Match(value, topic.Id.ToString(CultureInfo.InvariantCulture));
        }
    }
}
