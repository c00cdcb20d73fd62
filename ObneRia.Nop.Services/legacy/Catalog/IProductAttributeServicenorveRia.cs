using System.Collections.Generic;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
	/// <summary>
	/// The older host's synchronous shape of the attribute lookups (product variant attributes and
	/// their values), and the tier prices of a variant.
	/// </summary>
	public interface IProductAttributeServicenorveRia
	{
		IList<ProductAttribute> GetAllProductAttributesByCategoryId(
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false);

		IList<ProductVariantAttributeValue> GetAllProductVariantAttributeValuesByProductAttributeIdAndCategoryId(
			int productAttributeId,
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false);

		IList<ProductVariantAttribute> GetAllProductVariantAttributesByProductId(int productId, bool showHiddenProducts = false);

		IList<ProductVariantAttribute> GetAllProductVariantAttributesWhichHaveValuesByProductId(int productId, bool showHiddenProducts = false);

		IList<ProductVariantAttribute> GetAllProductVariantAttributesWhichHaveValuesByProductIds(IList<int> productIds, bool showHiddenProducts = false);

		IEnumerable<TierPrice> GetTierPricesByProductVariant(int productVariantId);
	}
}
