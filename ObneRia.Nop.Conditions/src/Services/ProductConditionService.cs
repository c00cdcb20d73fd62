/*
 * Turns a stored condition into a Dynamic LINQ predicate over products and combines its matches
 * with per-product overrides. Within each non-default group the statement texts are joined with
 * AND, the groups are joined with OR, and each statement fills a property template with an
 * operator and a numbered parameter. One values list is shared by the whole build: slots 0 and 1
 * hold the category and manufacturer tables and each statement appends its value, so parameter
 * numbers follow the order statements are visited. The matches, less excluded and deleted
 * products, are united with the products of Include overrides.
 */
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Catalog;
using ObneRia.Nop.Conditions.Domain;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Services
{
	public class ProductConditionService : IProductConditionService
	{
		#region Fields

		private readonly IRepository<Product> _productRepository;
		private readonly IRepository<ProductCategory> _productCategoryRepository;
		private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
		private readonly IConditionService _conditionService;
		private readonly IProductService _productService;

		#endregion

		#region Ctor

		public ProductConditionService(IRepository<Product> productRepository,
			IConditionService conditionService,
			IProductService productService,
			IRepository<ProductCategory> productCategoryRepository,
			IRepository<ProductManufacturer> productManufacturerRepository)
		{
			this._productRepository = productRepository;
			this._conditionService = conditionService;
			this._productService = productService;
			this._productCategoryRepository = productCategoryRepository;
			this._productManufacturerRepository = productManufacturerRepository;
		}

		#endregion

		#region Methods

		public async Task<IList<Product>> GetProductsBasedOnAConditionAsync(Domain.Condition condition)
		{
			string result = string.Empty;
			IList<Product> evaluatedProducts;
			IList<ConditionGroup> groups;
			// Order matters: the Category template reads @0 and the Manufacturer template reads
			// @1.
			var values = new List<object> { _productCategoryRepository.Table, _productManufacturerRepository.Table };

			var defaultGroup = await _conditionService.GetDefaultConditionGroupByConditionAsync(condition.Id);
			var conditionGroupsForCondition = await _conditionService.GetConditionGroupsByConditionAsync(condition.Id);
			// The default group never takes part in the predicate; when there is none, all groups
			// do.
			groups = conditionGroupsForCondition.Where(cg => defaultGroup == null || cg.Id != defaultGroup.Id).ToList();

			for (var i = 0; i < groups.Count; i++)
			{
				var tempResult = await CheckGroupAsync(groups[i], values);
				// OR is added only between two non-empty texts, so groups giving "", "A", "B"
				// yield "A OR B".
				if (result != string.Empty && tempResult != string.Empty)
				{
					result += " OR ";
				}
				result += tempResult;
			}

			var productOverrides = await _conditionService.GetProductOverridesByConditionIdAsync(condition.Id);

			// No rules and no overrides give an empty list without querying products.
			if (string.IsNullOrEmpty(result) && productOverrides.Count == 0)
			{
				return new List<Product>();
			}

			var includedOverrideIds = productOverrides.Where(y => y.ProductState == OverrideState.Include)
				.Select(x => x.ProductId).ToList();

			var excludedOverrideIds = productOverrides.Where(x => x.ProductState == OverrideState.Exclude).Select(x => x.ProductId).ToList();

			var includedProducts = await _productService.GetProductsByIdsAsync(includedOverrideIds.ToArray());

			// With overrides only, the result is just the Include products; Exclude overrides have
			// nothing to remove.
			if (string.IsNullOrEmpty(result))
			{
				return includedProducts;
			}

			// The text becomes a Dynamic LINQ lambda over Product; the category and manufacturer
			// tables are passed as @0 and @1, which the property templates refer to, and the
			// statements' values after them.
			evaluatedProducts = await _productRepository.Table.Where(
				$"p => {result}",
				values.ToArray()).Where(p => !excludedOverrideIds.Contains(p.Id) && !p.Deleted).ToListAsync();
			
			// The exclude list and the Deleted filter apply only to the predicate matches; Include
			// products are added as fetched.
			return evaluatedProducts.Union(includedProducts).ToList();
		}

		/// <summary>
		/// Returns the AND-joined text of a group's statements, or an empty string when the group
		/// has none or none of them maps to a template.
		/// </summary>
		private async Task<string> CheckGroupAsync(ConditionGroup group, List<object> values)
		{
			var result = string.Empty;
			var statements = await _conditionService.GetConditionStatementsByConditionGroupAsync(group.Id);
			if (statements.Count == 0)
			{
				return result;
			}

			for (var i = 0; i < statements.Count; i++)
			{
				// Statements of unmapped properties give an empty string and add no AND.
				var statementResult = CheckStatement(statements[i], values);
				if (result != string.Empty && statementResult != string.Empty)
				{
					result += " AND ";
				}
				result += statementResult;
			}

			return result;
		}

		private string CheckStatement(ConditionStatement statement, List<object> values)
		{
			// Each template takes the operator as {0} and the statement value as {1}, which is the
			// name of a parameter holding the value as text; Dynamic LINQ converts it to the type of
			// the property it is compared with.
			var property = ParseConditionStatementProperty((ProductConditionProperty)statement.ConditionProperty);
			var conditionOperator = ParseConditionStatementOperator(statement.OperatorType);
			// The value is appended even for an unmapped property, so each statement takes one
			// slot; with only the two tables present, the first statement's value becomes @2.
			values.Add(statement.Value);
			var value = "@" + (values.Count - 1);

			// Dynamic LINQ has no LIKE: the property's text is searched for the value.
			if (conditionOperator.Contains("LIKE") || conditionOperator.Contains("NOT LIKE"))
			{
				// For Category with Contains, "pc.CategoryId LIKE @2" becomes "(pc.CategoryId +
				// "").Contains(@2)", and NOT LIKE adds a leading "!"; concatenating an empty
				// string turns the property into text.
				return Regex.Replace(string.Format(property, conditionOperator, value), @"([\w.]+) (NOT )?LIKE ([^)]*)",
					m => $"{(m.Groups[2].Success ? "!" : string.Empty)}({m.Groups[1].Value} + \"\").Contains({m.Groups[3].Value})");
			}

			// For example MinPrice with GreaterThan and its value in @2 gives "Price > @2".
			return string.Format(property, conditionOperator, value);
		}

		/// <summary>
		/// Maps a property to a template; an unmapped property gives an empty template, which
		/// formats to an empty statement.
		/// </summary>
		private string ParseConditionStatementProperty(ProductConditionProperty property)
		{
			if (property == ProductConditionProperty.Category)
			{
				return "@0.Any(pc => pc.ProductId == p.Id && pc.CategoryId {0} {1})";
			}
			else if (property == ProductConditionProperty.Manufacturer)
			{
				return "@1.Any(pm => pm.ProductId == p.Id && pm.ManufacturerId {0} {1})";
			}
			else if (property == ProductConditionProperty.PriceDifferenceAmmount)
			{
				// Positive when OldPrice is above Price, e.g. 100 and 80 give 20.
				return "OldPrice - Price {0} {1}";
			}
			else if (property == ProductConditionProperty.PriceDifferencePercentage)
			{
				// With Price 80 and OldPrice 100 this gives 100 - 80 / 100 * 100 = 20.
				return "100 - Price / OldPrice * 100 {0} {1}";
			}
			else if (property == ProductConditionProperty.MinPrice)
			{
				return "Price {0} {1}";
			}
			else if (property == ProductConditionProperty.Quantity)
			{
				return "StockQuantity {0} {1}";
			}
			else if (property == ProductConditionProperty.PreOrder)
			{
				return "AvailableForPreOrder {0} {1}";
			}
			else if (property == ProductConditionProperty.MarkedAsNew)
			{
				return "MarkAsNew {0} {1}";
			}
			else if (property == ProductConditionProperty.Vendor)
			{
				return "VendorId {0} {1}";
			}
			else if (property == ProductConditionProperty.ShippingEnabled)
			{
				return "IsShipEnabled {0} {1}";
			}

			return string.Empty;
		}

		private string ParseConditionStatementOperator(OperatorType operatorType)
		{
			if (operatorType == OperatorType.EqualTo)
			{
				return "==";
			}
			else if (operatorType == OperatorType.NotEqualTo)
			{
				return "!=";
			}
			else if (operatorType == OperatorType.Contains)
			{
				// LIKE and NOT LIKE are markers, not Dynamic LINQ operators; CheckStatement
				// rewrites them into Contains calls.
				return "LIKE";
			}
			else if (operatorType == OperatorType.DoesNotContain)
			{
				return "NOT LIKE";
			}
			else if (operatorType == OperatorType.LessThan)
			{
				return "<";
			}
			else if (operatorType == OperatorType.GreaterThan)
			{
				return ">";
			}
			else if (operatorType == OperatorType.LessThanOrEqualTo)
			{
				return "<=";
			}
			else if (operatorType == OperatorType.GreaterThanOrEqualTo)
			{
				return ">=";
			}

			return string.Empty;
		}
		#endregion
	}
}
