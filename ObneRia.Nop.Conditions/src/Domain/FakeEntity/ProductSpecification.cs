/*
 * Wraps a catalog product as a separate entity type holding only that product.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Conditions.Domain.FakeEntity
{
    public class ProductSpecification : BaseEntity
    {
        public ProductSpecification(Product product)
        {
            this.Product = product;
        }
        public Product Product { get; set; }
    }
}
