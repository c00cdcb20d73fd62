/*
 * Answers two yes/no questions about discounts for one category: whether any discount lists the
 * category itself, and whether any discount lists a product variant whose product belongs to the
 * category.
 */
using System.Linq;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Discounts;

namespace ObneRia.Nop.Services.Catalog
{
    /// <summary>
    /// Whether a discount of the older host targets the category, or a variant of its products.
    /// </summary>
    public class DiscountServicenorveRia : IDiscountServicenorveRia
    {
        private readonly IRepository<Discount> _discountRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;

        public DiscountServicenorveRia(IRepository<Discount> discountRepository, IRepository<ProductCategory> productCategoryRepository)
        {
            _discountRepository = discountRepository;
            _productCategoryRepository = productCategoryRepository;
        }

        public bool DiscountAppliedToCategoryExists(int categoryId)
        {
            return _discountRepository.Table.Any(d => d.AppliedToCategories.Any(c => c.Id == categoryId));
        }

        public bool DiscountAppliedToProductVariantsInCategoryExists(int categoryId)
        {
            // The category's product ids are fetched first and then passed as a list into the
            // discount query; an empty category gives an empty list, so the answer is false.
            var productIds = _productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).Select(pc => pc.ProductId).ToList();
            return _discountRepository.Table.Any(d => d.AppliedToProductVariants.Any(pv => productIds.Contains(pv.ProductId)));
        }
    }
}
