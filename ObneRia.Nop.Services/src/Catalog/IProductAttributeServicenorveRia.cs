using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Catalog
{
	/// <summary>
	/// Attribute lookups by category, manufacturer, vendor, mapping ids or product ids. Every
	/// showHiddenProducts flag defaults to false, and the category overload also defaults to
	/// excluding subcategories. The last member takes mapping ids and returns each value together
	/// with its attribute id and localized name.
	/// </summary>
	public interface IProductAttributeServicenorveRia
	{
		/// <summary>
		/// Gets all product attributes by category and its subcategories
		/// </summary>
		/// <param name="categoryId">Category id</param>
		/// <param name="includeProductsInSubcategories">If false, category mappings for subcategories will be excluded </param>
		/// <param name="showHiddenProducts">If false, Product mapping and returned attributes will be excluded</param>
		/// <returns>Returns the distinct number of attributes from all products for the specified categories</returns>
		Task<IList<ProductAttribute>> GetAllProductAttributesByCategoryIdAsync(
			int categoryId, 
			bool includeProductsInSubcategories = false, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets product attribute by manufacturer
		/// </summary>
		/// <param name="manufacturerId">Manufacturer id</param>
		/// <param name="showHiddenProducts">If false, Product mapping will be excluded</param>
		/// <returns>Returns the distinct number of attributes from all products for the specified categories</returns>
		Task<IList<ProductAttribute>> GetAllProductAttributesByManufacturerIdAsync(
			int manufacturerId, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets all product attributes by vendors
		/// </summary>
		/// <param name="vendorId">Vendor id</param>
		/// <param name="showHiddenProducts">If false, Product mapping will be excluded</param>
		/// <returns>Returns the distinct number of attributes from all products for the specified categories</returns>
		Task<IList<ProductAttribute>> GetAllProductAttributesByVendorIdAsync(
			int vendorId, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets all product attributes 
		/// </summary>
		/// <param name="productAttributeMappingIds">Product attribute mapping ids</param>
		/// <param name="showHiddenProducts">If false, Product mapping will be excluded</param>
		/// <returns>Returns the distinct number of attributes from all products for the specified categories</returns>
		Task<IList<ProductAttribute>> GetAllProductAttributesByProductAttributeMappingIdsAsync(
			IList<int> productAttributeMappingIds, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets attribute values for the specified attribute which are contained 
		/// within the searched category, and all of its subcategories if
		/// 'includeProductsInSubcategories' is true, and which have products that meet the show hidden filter
		/// </summary>
		/// <param name="productAttributeId">Attribute id</param>
		/// <param name="categoryId">Category id</param>
		/// <param name="includeProductsInSubcategories">If false, category mappings for subcategories will be excluded</param>
		/// <param name="showHiddenProducts">If false, Product tables will be excluded</param>
		/// <returns>The attribute values. </returns>
		Task<IList<ProductAttributeValue>> GetAllProductVariantAttributeValuesByProductAttributeIdAndCategoryIdAsync(
			int productAttributeId, 
			int categoryId, 
			bool includeProductsInSubcategories = false, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets attribute values for the specified attribute which are contained 
		/// within the searched manufacturer, and which have products that meet the show hidden filter
		/// </summary>
		/// <param name="productAttributeId">Attribute id</param>
		/// <param name="manufacturerId">Manufacturer id</param>
		/// <param name="showHiddenProducts">If false - Product filtration according to its attributes</param>
		/// <returns>Returns the attribute values. </returns>
		Task<IList<ProductAttributeValue>> GetAllProductVariantAttributeValuesByProductAttributeIdAndManufacturerIdAsync(
			int productAttributeId, 
			int manufacturerId, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets attribute values for the specified attribute which are contained 
		/// within the searched vendor, and which have products that meet the show hidden filter
		/// </summary>
		/// <param name="vendorId">Vendor id</param>
		/// <param name="showHiddenProducts">If false - Product filtration according to its attributes</param>
		/// <returns>Returns the attribute values. </returns>
		Task<IList<ProductAttributeValue>> GetAllProductVariantAttributeValuesByProductAttributeIdAndVendorIdAsync(
			int productAttributeId, 
			int vendorId, 
			bool showHiddenProducts = false);



		/// <summary>
		/// Gets the product attribute mappings which implement product attributes
		/// and are valid for the specified productId while also containing
		/// option sets that have attribute values 
		/// </summary>
		/// <param name="productId">The id of the main product whose attribute mappings will be searched</param>
		/// <returns>The product attribute mappings</returns>
		Task<IList<ProductAttributeMapping>> GetAllProductVariantAttributesByProductIdAsync(
			int productId, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets the product attribute mappings which implement product attributes
		/// and are valid for the specified productId while also containing
		/// option sets that have attribute values
		/// min quantity 1
		/// </summary>
		/// <param name="productId">
		/// The id of the main product whose attribute mappings will be searched
		/// </param>
		/// <returns>The product attribute mappings</returns>
		Task<IList<ProductAttributeMapping>> GetAllProductVariantAttributesWhichHaveValuesByProductIdAsync(
			int productId, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Gets the product attribute mappings which implement product variant attributes
		/// and are valid for the specified productIds while also containing
		/// option sets that have attribute values
		/// min quantity 1
		/// </summary>
		/// <param name="productIds">
		/// The id of the main product whose attribute mappings will be searched
		/// </param>
		/// <returns>The product attribute mappings</returns>
		Task<IList<ProductAttributeMapping>> GetAllProductVariantAttributesWhichHaveValuesByProductIdsAsync(
			IList<int> productIds, 
			bool showHiddenProducts = false);

		/// <summary>
		/// Get product attributeProductAtributeValueDto by productVariantAttribute Ids
		/// </summary>
		Task<IList<ProductAttributeProductAttributeValueDTO>> GetProductAttributeProductAttributeValueDtosByProductAttributeMappingIdsAsync(
			IList<int> productAttributeMappingIds);
	}
}
