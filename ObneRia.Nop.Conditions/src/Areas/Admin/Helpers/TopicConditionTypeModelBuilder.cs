/*
 * Provides the topic condition's one property, SystemName, with boolean operators and a dropdown.
 * The dropdown lists every topic from the topic service by system name, storing the topic id as
 * the value. The topic service is resolved from the engine container on first use and cached in a
 * field.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Topics;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class TopicConditionTypeModelBuilder : BaseConditionTypeModelBuilder<TopicConditionProperty>
    {
        #region Private properties

        private ITopicService _topicService;

        private ITopicService TopicService
        {
            get
            {
                // The first read resolves and caches the service, and later reads return the same
                // instance.
                return this._topicService ?? (this._topicService = EngineContext.Current.Resolve<ITopicService>());
            }
        }

        #endregion

        #region Methods

        protected override async Task CreateOperatorsAsync()
        {
            var booleanOperators = await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();

            this.ConditionPropertyToOperators.Add(TopicConditionProperty.SystemName, booleanOperators);
        }

        protected override void CreateValuesType()
        {
            this.ConditionPropertyToValueType.Add(TopicConditionProperty.SystemName, ConditionPropertyValueType.Dropdown);
        }

        protected override void CreateDelegates()
        {
            // The delegate ignores its search argument and always returns the full topic list.
            this.ConditionPropertyToValues.Add(TopicConditionProperty.SystemName, async notUsedDelegateParameter =>
            {
                // Each item shows the topic's system name, but the value kept for the condition is
                // the topic id.
                return (await this.TopicService.GetAllTopicsAsync(0, false, true, false))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.SystemName,
                        Value = x.Id.ToString()
                    })
                    .ToList();
            });
        }

        #endregion
    }
}
