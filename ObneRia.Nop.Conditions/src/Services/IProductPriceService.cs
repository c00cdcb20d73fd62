/*
 * Declares asynchronous queries for one product's figures: old-to-new price difference as value
 * and percentage, largest discount as value and percentage, minimum price and stock quantity.
 */
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Conditions.Services;

public interface IProductPriceService
{
    Task<decimal> GetOldPriceNewPriceDifferencePercentageAsync(Product product);

    Task<decimal> GetOldPriceNewPriceDifferenceValueAsync(Product product);

    Task<decimal> GetMaxDiscountPercentageAsync(Product product);

    Task<decimal> GetMaxDiscountValueAsync(Product product);

    Task<decimal> GetMinPriceAsync(Product product);

    Task<int> GetProductQuantityAsync(Product product);
}
