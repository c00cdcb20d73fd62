/*
 * Bundles one page of products with id lists gathered for it (specification options, product
 * variants, manufacturers, vendors) and on-sale and in-stock flags; with no constructor, every
 * list starts null.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Catalog.DTO
{
	public class ProductsResultDataDTO
	{
		public IPagedList<Product> ProductsPagedList { get; set; }

		//specification
		public IList<int> SpecificationOptionIds { get; set; }

		//product variant attribut
		public IList<int> ProductVariantIds { get; set; }


		public IList<int> ManufacturerIds { get; set; }
		public IList<int> VendorIds { get; set; }

		public bool HasProductsOnSale { get; set; }
		public bool HasProductsInStock { get; set; }
	}
}
