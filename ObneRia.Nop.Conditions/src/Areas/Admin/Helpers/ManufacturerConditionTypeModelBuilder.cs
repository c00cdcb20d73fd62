/*
 * Supplies the editor's choices for manufacturer conditions. The Name property gets the
 * EqualTo/NotEqualTo pair, a ComboBox input, and a value lookup that searches manufacturers by the
 * typed term.
 */
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class ManufacturerConditionTypeModelBuilder : BaseConditionTypeModelBuilder<ManufacturerConditionProperty>
    {
        private IManufacturerService _manufacturerService;

        private IManufacturerService ManufacturerService => _manufacturerService ?? (_manufacturerService = EngineContext.Current.Resolve<IManufacturerService>());

        protected override async Task CreateOperatorsAsync()
        {
            var booleanOperators = await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();
            this.ConditionPropertyToOperators.Add(ManufacturerConditionProperty.Name, booleanOperators);
        }

        protected override void CreateValuesType()
        {
            this.ConditionPropertyToValueType.Add(ManufacturerConditionProperty.Name, ConditionPropertyValueType.ComboBox);
        }

        protected override void CreateDelegates()
        {
            this.ConditionPropertyToValues.Add(ManufacturerConditionProperty.Name, async searchTerm =>
            {
                // The search term is the manufacturer filter, and showHidden: true includes hidden
                // manufacturers. Text is the bare name, so two manufacturers with the same name
                // differ only by their Id in Value.
                return (await this.ManufacturerService.GetAllManufacturersAsync(searchTerm, showHidden: true)).Select(x => new ConditionValueModel
                {
                    Text = x.Name,
                    Value = x.Id.ToString()
                }).ToList();
            });
        }
    }
}
