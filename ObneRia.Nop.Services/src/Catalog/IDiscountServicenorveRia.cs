/*
 * Declares two yes-or-no checks about applied discounts, each keyed by a category id.
 */
using Nop.Services.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
    public interface IDiscountServicenorveRia
    {
        bool DiscountAppliedToCategoryExists(int categoryId);

        bool DiscountAppliedToProductVariantsInCategoryExists(int categoryId);
    }
}
