/*
 * Describes the vendor condition type for the admin condition editor. It offers only the vendor
 * Name property, with the boolean operators, a combo-box value type and a lookup that fills that
 * combo box. Each override adds one entry keyed by VendorConditionProperty.Name to collections
 * held by the base builder. The lookup delegate runs later, once per search term, against the
 * vendor service.
 */
using System.Linq;
using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Areas.Admin.Delegates;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Services.Vendors;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class VendorConditionTypeModelBuilder : BaseConditionTypeModelBuilder<VendorConditionProperty>
    {
        #region Service

        private IVendorService _vendorService;

        /// <summary>
        /// Resolved from the engine container on first access and then cached, so the service is
        /// looked up only once the value lookup runs.
        /// </summary>
        private IVendorService VendorService => _vendorService ??= EngineContext.Current.Resolve<IVendorService>();

        #endregion

        protected override async Task CreateOperatorsAsync()
        {
            var booleanOperators = await OperatorTypeModelBuilder.BooleanOperatorsAsync();

            ConditionPropertyToOperators.Add(VendorConditionProperty.Name, booleanOperators);
        }

        protected override void CreateValuesType()
        {
            ConditionPropertyToValueType.Add(VendorConditionProperty.Name, ConditionPropertyValueType.ComboBox);
        }

        protected override void CreateDelegates()
        {
            ConditionPropertyToValues.Add(VendorConditionProperty.Name, async searchTerm =>
            {
                // Hidden vendors are included. Each vendor becomes an option with its name as the
                // text and its Id as a string for the value, so Id 7 gives "7".
                return (await VendorService.GetAllVendorsAsync(searchTerm, showHidden: true))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    }).ToList();
            });
        }
    }
}
