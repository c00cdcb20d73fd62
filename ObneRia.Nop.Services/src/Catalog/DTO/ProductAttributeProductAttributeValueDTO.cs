/*
 * Pairs a product attribute value with its attribute id and a localized name; the constructor
 * creates an empty value so the property starts non-null.
 */
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class ProductAttributeProductAttributeValueDTO
	{
		public ProductAttributeProductAttributeValueDTO()
		{
			this.ProductAttributeValue = new ProductAttributeValue();
		}
		public ProductAttributeValue ProductAttributeValue { get;set; }
		
		public int ProductAttributeId { get; set; }
		public string LocalizedName { get; set; }
	}
}
