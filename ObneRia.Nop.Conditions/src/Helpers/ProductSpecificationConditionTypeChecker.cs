/*
 * Evaluates a product-specification condition: after checking the statement type, it loads the
 * specification attribute mappings of the wrapped product and looks for one whose option Id equals
 * the statement value. Comparison is numeric when both sides parse as decimals and exact text
 * otherwise, and no operator object is used. EqualTo returns whether a match was found, and every
 * other operator type returns the opposite. There are never overrides for this type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Domain.FakeEntity;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class ProductSpecificationConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : ProductSpecification
    {
        #region Fields

        private ISpecificationAttributeService _specificationAttributeService;

        #endregion

        #region Properties

        private ISpecificationAttributeService SpecificationAttributeService
        {
            get
            {
                return this._specificationAttributeService ?? (this._specificationAttributeService = EngineContext.Current.Resolve<ISpecificationAttributeService>());
            }
        }

        #endregion

        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            if (conditionStatement.ConditionType != ConditionType.ProductSpecification)
            {
                throw new ArgumentException("Condition type is not a product specification");
            }

            // Cast with as, and its Product is read directly, so entity must be a
            // ProductSpecification whose Product is set.
            var productSpecification = entity as ProductSpecification;

            var value = conditionStatement.Value;

            return await CheckProductSpecificationAsync(productSpecification.Product, value, conditionStatement.OperatorType);
        }

        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            // Always null: specification conditions have no per-entity overrides.
            await Task.CompletedTask;
            return null;
        }

        private async Task<bool> CheckProductSpecificationAsync(Product product, string value, OperatorType operatorType)
        {
            var productSpecificationAttributes = await SpecificationAttributeService.GetProductSpecificationAttributesAsync(product.Id);

            // A product with no specification attributes gives false here, so it passes every
            // operator type except EqualTo.
            var matchFound = productSpecificationAttributes.Any(x => Match(x.SpecificationAttributeOptionId.ToString(CultureInfo.InvariantCulture), value));

            if (operatorType == OperatorType.EqualTo)
            {
                return matchFound;
            }

            return !matchFound;
        }

        private bool Match(string value, string attrValue)
        {
            // NumberStyles.Any with the invariant culture lets "5" and "5.0" compare equal as 5.
            // If either side fails to parse, the texts must match exactly, case included.
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal valueDecimal) &&
                decimal.TryParse(attrValue, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal attrValueDecimal))
            {
                return valueDecimal == attrValueDecimal;
            }

            return value == attrValue;
        }
    }
}
