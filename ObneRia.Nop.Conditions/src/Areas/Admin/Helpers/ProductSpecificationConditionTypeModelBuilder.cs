/*
 * Turns catalog specification attributes into condition properties. Each attribute becomes one
 * property, and that attribute's options become the values to choose from. Because the property
 * list is read from the store when asked for, the class implements IConditionTypeModelBuilder
 * directly instead of filling enum-keyed maps. The property id returned by
 * GetConditionTypePropertiesAsync is the specificationId later passed to
 * GetConditionPropertyValuesAsync. Whatever the id, every property uses a dropdown and boolean
 * operators.
 */
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Catalog;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    public class ProductSpecificationConditionTypeModelBuilder : IConditionTypeModelBuilder
    {
        #region Private properties

        private ISpecificationAttributeService _specificationAttributeService;

        private IOperatorTypeModelBuilder _operatorTypeModelBuilder;

        private ISpecificationAttributeService SpecificationAttributeService
        {
            get
            {
                return this._specificationAttributeService ?? (this._specificationAttributeService = EngineContext.Current.Resolve<ISpecificationAttributeService>());
            }
        }

        private IOperatorTypeModelBuilder OperatorTypeModelBuilder
        {
            get
            {
                // The operator builder is created with new on first use rather than resolved from
                // the container, and then kept in the field.
                return this._operatorTypeModelBuilder ?? (this._operatorTypeModelBuilder = new OperatorTypeModelBuilder());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every specification attribute is presented as a dropdown, so the property id is not
        /// consulted.
        /// </summary>
        public ConditionPropertyValueType GetConditionPropertyValueType(int notUsedParameter)
        {
            return ConditionPropertyValueType.Dropdown;
        }

        public async Task<IList<ConditionOperatorModel>> GetConditionPropertyOperatorsAsync(int notUsedParameter)
        {
            return await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();
        }

        /// <summary>
        /// Lists the options of one attribute, shown by name and stored by option id; an attribute
        /// with no options yields an empty list. The search term is ignored.
        /// </summary>
        public async Task<IList<ConditionValueModel>> GetConditionPropertyValuesAsync(int specificationId, string notUsedParameter)
        {
            return (await this.SpecificationAttributeService.GetSpecificationAttributeOptionsBySpecificationAttributeAsync(specificationId))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    })
                    .ToList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Loads every specification attribute and maps it to the admin model, keeping only its id
        /// as the property value and its name as the label.
        /// </summary>
        public async Task<IList<ConditionPropertyModel>> GetConditionTypePropertiesAsync(IList<int> availableConditionProperties)
        {
            return (await this.SpecificationAttributeService.GetSpecificationAttributesAsync())
                 .Select(x => x.ToModel<SpecificationAttributeModel>())
                 .Select(x => new ConditionPropertyModel { ConditionPropertyValue = x.Id, ConditionPropertyText = x.Name })
                 .ToList();
        }

        #endregion
    }
}
