using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Tax;
using Nop.Services.Localization;
using Nop.Services.Security;

namespace ObneRia.Nop.Conditions.Services
{
    public class ProductPriceService : IProductPriceService
    {
        #region Fields

        private readonly IProductService _productService;
        private readonly ITaxService _taxService;
        private readonly ICurrencyService _currencyService;
        private readonly IWorkContext _workContext;
        private readonly IPriceCalculationService _priceCalculationService;
        private readonly IStoreContext _storeContext;
        private readonly IPriceFormatter _priceFormatter;
        private readonly ILocalizationService _localizationService;
        private readonly IPermissionService _permissionService;

        #endregion

        #region Ctor

        public ProductPriceService(
            IProductService productService,
            ITaxService taxService,
            ICurrencyService currencyService,
            IWorkContext workContext,
            IPriceCalculationService priceCalculationService,
            IStoreContext storeContext,
            IPriceFormatter priceFormatter,
            ILocalizationService localizationService,
            IPermissionService permissionService)
        {
            this._productService = productService;
            this._taxService = taxService;
            this._currencyService = currencyService;
            this._workContext = workContext;
            this._priceCalculationService = priceCalculationService;
            this._storeContext = storeContext;
            this._priceFormatter = priceFormatter;
            this._localizationService = localizationService;
            this._permissionService = permissionService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the largest percentage drop from old price to new price across the product, or
        /// across its associated products when it is grouped. For example, old 80 and new 60 gives
        /// 100 - 60/80*100 = 25. The result is 0 when there are no prices or when no new price is
        /// below its old price, and it is rounded to 2 places.
        /// </summary>
        public async Task<decimal> GetOldPriceNewPriceDifferencePercentageAsync(Product product)
        {
            var prices = await GetOldAndNewProductPricesAsync(product);

            decimal maxPricesDifferencePercentage = 0;

            foreach (var priceTuple in prices)
            {
                // An old price of zero or less means there is no old price to compare against.
                // This guard also stops a division by zero.
                if (priceTuple.Item1 > 0)
                {
                    // Calculate percentage difference between old and new price.
                    var pricesDifferencePercentage = (100.0m) - (priceTuple.Item2 / priceTuple.Item1 * (100.0m));
                    // Starting the maximum at 0 means that price rises, which give negative
                    // percentages, never count.
                    if (pricesDifferencePercentage > maxPricesDifferencePercentage)
                    {
                        maxPricesDifferencePercentage = pricesDifferencePercentage;
                    }
                }
            }

            return decimal.Round(maxPricesDifferencePercentage, 2);
        }

        /// <summary>
        /// Returns the largest drop in absolute money, old minus new, in the working currency. For
        /// example, old 80 and new 60 gives 20. There is no old-price guard here, so a zero old
        /// price gives a negative difference and is dropped by the comparison against 0.
        /// </summary>
        public async Task<decimal> GetOldPriceNewPriceDifferenceValueAsync(Product product)
        {
            var prices = await GetOldAndNewProductPricesAsync(product);
            decimal maxPricesDifferenceValue = 0;

            foreach (var priceTuple in prices)
            {
                // Calculate difference between old and new price.
                var difference = priceTuple.Item1 - priceTuple.Item2;

                // Store the biggest difference.
                if (difference > maxPricesDifferenceValue)
                {
                    maxPricesDifferenceValue = difference;
                }
            }

            return decimal.Round(maxPricesDifferenceValue, 2);
        }

        /// <summary>
        /// Returns the largest positive discount percentage, or 0 when there is none, rounded to 2
        /// places.
        /// </summary>
        public async Task<decimal> GetMaxDiscountPercentageAsync(Product product)
        {
            decimal maxDiscountPercentage = 0;
            var discountPercentages = await GetDiscountPercentagesAsync(product);

            // Max() throws on an empty list, so the count check has to come first.
            if (discountPercentages.Count > 0)
            {
                maxDiscountPercentage = discountPercentages.Max();
            }

            return decimal.Round(maxDiscountPercentage, 2);
        }

        /// <summary>
        /// Returns the largest positive discount amount in the working currency, or 0 when there is
        /// none.
        /// </summary>
        public async Task<decimal> GetMaxDiscountValueAsync(Product product)
        {
            decimal maxDiscountValue = 0;
            var discounts = await GetDiscountsAsync(product);

            if (discounts.Count > 0)
            {
                maxDiscountValue = discounts.Max();
            }

            return decimal.Round(maxDiscountValue, 2);
        }

        /// <summary>
        /// Returns the lowest final price after tax, converted to the working currency. A grouped
        /// product uses its priceable associated products, and a simple product uses its own price.
        /// Any other product type, or a simple product that is call-for-price or has a
        /// customer-entered price, returns 0.
        /// </summary>
        public async Task<decimal> GetMinPriceAsync(Product product)
        {
            var minPrice = 0.0m;

            var currentStore = await _storeContext.GetCurrentStoreAsync();

            // Check If product is of grouped type (If it is it means that it does not have it's own price / the price comes from the associated products).
            if (product.ProductType == ProductType.GroupedProduct)
            {
                // Get all associated products.
                var associatedProducts = await _productService.GetAssociatedProductsAsync(product.Id, (await _storeContext.GetCurrentStoreAsync()).Id);

                // Loop through their prices.
                foreach (var associatedProduct in associatedProducts.Where(bhe => !bhe.CustomerEntersPrice && bhe.CallForPrice ==   false))
                {
                    var priceTuple = await _priceCalculationService.GetFinalPriceAsync(associatedProduct, await _workContext.GetCurrentCustomerAsync(), currentStore);

                    var (priceBase, _) = await _taxService.GetProductPriceAsync(associatedProduct, priceTuple.Item2);
                    var associatedProductPrice = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(priceBase, await _workContext.GetWorkingCurrencyAsync());

                    // Zero is used to mean "nothing seen yet". Because of this, a later price of 0
                    // is never kept as the minimum, and an associated product that really costs 0
                    // gets replaced by the next price.
                    if (minPrice == 0)
                    {
                        minPrice = associatedProductPrice;
                    }
                    else if (minPrice > associatedProductPrice)
                    {
                        minPrice = associatedProductPrice;
                    }
                }
            }
            else if (product.ProductType == ProductType.SimpleProduct && !product.CustomerEntersPrice && !product.CallForPrice)
            {
                var priceTuple = await _priceCalculationService.GetFinalPriceAsync(product, await _workContext.GetCurrentCustomerAsync(), currentStore);

                var (priceBase, _) = await _taxService.GetProductPriceAsync(product, priceTuple.Item2);
                var productPrice = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(priceBase, await _workContext.GetWorkingCurrencyAsync());

                if (minPrice == 0)
                {
                    minPrice = productPrice;
                }
                else if (minPrice > productPrice)
                {
                    minPrice = productPrice;
                }
            }

            return minPrice;
        }

        /// <summary>
        /// Returns the total stock for a product. int.MinValue means there is no managed stock.
        /// That happens when a grouped product has no stock-managed associated products, when a
        /// simple product does not manage stock, or when the product is any other type.
        /// </summary>
        public async Task<int> GetProductQuantityAsync(Product product)
        {
            int productVariantsQuantity = int.MinValue;
            
            if (product.ProductType == ProductType.GroupedProduct)
            {
                var lstProducts = (await _productService.GetAssociatedProductsAsync(product.Id, (await _storeContext.GetCurrentStoreAsync()).Id)).Where(x=>x.ManageInventoryMethod!=ManageInventoryMethod.DontManageStock).ToList();
                if(lstProducts?.Count > 0)
                {
                    // Resetting to 0 before summing keeps int.MinValue out of the total. The sum
                    // itself is unchecked, so it can wrap around on very large stock values.
                    productVariantsQuantity = 0;

                    foreach(var prod in lstProducts)
                    {
                        productVariantsQuantity += await _productService.GetTotalStockQuantityAsync(prod);
                    }
                }

            }
            else if (product.ProductType == ProductType.SimpleProduct && product.ManageInventoryMethod != ManageInventoryMethod.DontManageStock)
            {
                productVariantsQuantity = await _productService.GetTotalStockQuantityAsync(product);
            }

            return productVariantsQuantity;
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Gets collection of old and new prices product prices.
        /// </summary>
        /// <param name="product">Product for which we want to get prices.</param>
        private async Task<IEnumerable<Tuple<decimal, decimal>>> GetOldAndNewProductPricesAsync(Product product)
        {
            // Each tuple holds (old price, new price), both after tax and in the working currency.
            // Products that are call-for-price or have a customer-entered price are left out,
            // because they have no comparable price.
            var prices = new List<Tuple<decimal, decimal>>();

            // Check If product is of grouped type (If it is it means that it does not have it's own price / the price comes from the associated products).
            if (product.ProductType == ProductType.GroupedProduct)
            {
                // Loop through each associated product price.
                var associatedProducts = await _productService.GetAssociatedProductsAsync(product.Id, (await _storeContext.GetCurrentStoreAsync()).Id);

                foreach (var associatedProduct in associatedProducts.Where(associatedProduct => !associatedProduct.CustomerEntersPrice && !associatedProduct.CallForPrice))
                {
                    // Add tuple (OldPrice, NewPrice) to a list.
                    var oldAndNewPriceTuple = await GetOldAndNewProductFinalPrices(associatedProduct);
                    prices.Add(oldAndNewPriceTuple);
                }
            }
            else if (product.ProductType == ProductType.SimpleProduct && !product.CustomerEntersPrice && !product.CallForPrice)
            {
                var oldAndNewPriceTuple = await GetOldAndNewProductFinalPrices(product);
                prices.Add(oldAndNewPriceTuple);
            }

            return prices;
        }

        /// <summary>
        /// The new price is the lowest of three values: the final price after tax, the lowest tier
        /// price when the customer may see prices, and the discounted final amount.
        /// </summary>
        private async Task<Tuple<decimal, decimal>> GetOldAndNewProductFinalPrices(Product product)
        {
            var currentStore = await _storeContext.GetCurrentStoreAsync();

            // Get old price for the product.
            var (oldPriceBase, _) = await _taxService.GetProductPriceAsync(product, product.OldPrice);
            var oldPrice = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(oldPriceBase, await _workContext.GetWorkingCurrencyAsync());

            // Get new price for the product.
            var finalPriceTuple = await _priceCalculationService.GetFinalPriceAsync(product, await _workContext.GetCurrentCustomerAsync(), currentStore);

            var (finalPriceBase, _) = await _taxService.GetProductPriceAsync(product, finalPriceTuple.Item1);
            var newPrice = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(finalPriceBase, await _workContext.GetWorkingCurrencyAsync());

            // Get the minimum possible price (if tier prices are used, it could be smaller)
            if (product.HasTierPrices && await _permissionService.AuthorizeAsync(StandardPermissionProvider.DisplayPrices))
            {
                // Asking for the price at quantity int.MaxValue picks up the lowest tier that
                // applies.
                var finalPriceTuple2 = await _priceCalculationService.GetFinalPriceAsync(product, await _workContext.GetCurrentCustomerAsync(), currentStore,
                    decimal.Zero, true, int.MaxValue);
                decimal minimumPriceWithoutDiscount = finalPriceTuple2.Item1;
                var (minimumPriceWithoutDiscountBase, _) = await _taxService.GetProductPriceAsync(product, minimumPriceWithoutDiscount);

                // This amount goes through the tax service before conversion, like the old price
                // and the final price.
                var minPossiblePriceWithoutDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(
                    minimumPriceWithoutDiscountBase, await _workContext.GetWorkingCurrencyAsync());

                newPrice = Math.Min(newPrice, minPossiblePriceWithoutDiscount);
            }

            // Convert product price
            var (finalPriceWithDiscountBase, _) = await _taxService.GetProductPriceAsync(product, finalPriceTuple.Item2);
            var finalPriceWithDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(
                finalPriceWithDiscountBase, await _workContext.GetWorkingCurrencyAsync());
            // The discounted amount from the first final-price call is also taxed before conversion,
            // and it caps the new price.
            newPrice = Math.Min(newPrice, finalPriceWithDiscount);

            return new Tuple<decimal, decimal>(oldPrice, newPrice);
        }

        /// <summary>
        /// Gets the list of discount percentages from the provided product.
        /// </summary>
        /// <param name="product">Product for which we want to get discount percentages.</param>
        private async Task<List<decimal>> GetDiscountPercentagesAsync(Product product)
        {
            var prices = await GetPriceWithoutAndWithDiscountAsync(product);
            var discountPercentages = new List<decimal>();

            foreach (var priceTuple in prices)
            {
                if (priceTuple.Item1 > 0)
                {
                    // Calculate percentage difference between old and new price.
                    var discountPercentage = (100.0m) - (priceTuple.Item2 / priceTuple.Item1 * (100.0m));

                    if (discountPercentage > 0)
                    {
                        discountPercentages.Add(discountPercentage);
                    }
                }
            }

            return discountPercentages;
        }

        /// <summary>
        /// Gets the list of discount prices from the provided product.
        /// </summary>
        /// <param name="product">Product for which we want to get discount prices.</param>
        private async Task<List<decimal>> GetDiscountsAsync(Product product)
        {
            var prices = await GetPriceWithoutAndWithDiscountAsync(product);
            var discounts = new List<decimal>();

            foreach (var priceTuple in prices)
            {
                // Calculate difference between old and new price.
                var difference = priceTuple.Item1 - priceTuple.Item2;

                if (difference > 0)
                {
                    discounts.Add(difference);
                }
            }

            return discounts;
        }

        /// <summary>
        /// Each tuple holds (price without discount, price with discount) for every priceable
        /// product. A grouped product is expanded into its associated products.
        /// </summary>
        private async Task<IEnumerable<Tuple<decimal, decimal>>> GetPriceWithoutAndWithDiscountAsync(Product product)
        {
            var prices = new List<Tuple<decimal, decimal>>();

            // Check If product is of grouped type (If it is it means that it does not have it's own price / the price comes from the associated products)
            if (product.ProductType == ProductType.GroupedProduct)
            {
                // Loop through each associated product price
                var associatedProducts =
                    await _productService.GetAssociatedProductsAsync(product.Id, (await _storeContext.GetCurrentStoreAsync()).Id);

                foreach (var associatedProduct in associatedProducts.Where(associatedProduct => !associatedProduct.CustomerEntersPrice && !associatedProduct.CallForPrice))
                {
                    // Add tuple (PriceWithoutDiscount, PriceWithDiscount) to a list
                    var oldAndNewPriceTuple = await GetProductFinalPrices(associatedProduct);
                    prices.Add(oldAndNewPriceTuple);
                }
            }
            else if (product.ProductType == ProductType.SimpleProduct && !product.CustomerEntersPrice && !product.CallForPrice)
            {
                var oldAndNewPriceTuple = await GetProductFinalPrices(product);
                prices.Add(oldAndNewPriceTuple);
            }

            return prices;
        }

        /// <summary>
        /// When a positive old price differs from the undiscounted final price, the old price
        /// becomes the "without discount" side. This way the discount is measured against the old
        /// price.
        /// </summary>
        private async Task<Tuple<decimal, decimal>> GetProductFinalPrices(Product product)
        {
            var currentStore = await _storeContext.GetCurrentStoreAsync();

            // Get final price with and without discounts
            var (minimumPriceWithoutDiscount, minimumPriceWithDiscount, _, _) = await _priceCalculationService.GetFinalPriceAsync(
                product, await _workContext.GetCurrentCustomerAsync(), currentStore);

            // Get old, final price without discount and final price with discount for the product
            var (oldPriceBase, _) = await _taxService.GetProductPriceAsync(product, product.OldPrice);
            var (finalPriceWithoutDiscountBase, _) = await _taxService.GetProductPriceAsync(product, minimumPriceWithoutDiscount);
            var (finalPriceWithDiscountBase, _) = await _taxService.GetProductPriceAsync(product, minimumPriceWithDiscount);

            var oldPrice = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(oldPriceBase, await _workContext.GetWorkingCurrencyAsync());
            var finalPriceWithoutDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(finalPriceWithoutDiscountBase, await _workContext.GetWorkingCurrencyAsync());
            var finalPriceWithDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(finalPriceWithDiscountBase, await _workContext.GetWorkingCurrencyAsync());
 
            // The comparison uses the after-tax values in the primary store currency, before
            // conversion, so currency rounding does not affect it.
            if (finalPriceWithoutDiscountBase != oldPriceBase && oldPriceBase > 0)
            {
                finalPriceWithoutDiscount = oldPrice;
            }

            // Get the minimum possible price/discount (if tier prices are used, they could be lower)
            if (product.HasTierPrices && await _permissionService.AuthorizeAsync(StandardPermissionProvider.DisplayPrices))
            {
                // With tier prices, the "with discount" side becomes the lower of the base
                // discounted price and the tier price at the largest quantity. Both are
                // tax-adjusted before conversion.
                var (_, tierPriceWithDiscount, _, _) = await _priceCalculationService.GetFinalPriceAsync(product, await _workContext.GetCurrentCustomerAsync(), currentStore,
                        decimal.Zero, true, int.MaxValue);
                var (tierPriceWithDiscountBase, _) = await _taxService.GetProductPriceAsync(product, tierPriceWithDiscount);

                var minPossiblePriceWithDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(
                    finalPriceWithDiscountBase, await _workContext.GetWorkingCurrencyAsync());

                var minPossibleTierPriceWithDiscount = await _currencyService.ConvertFromPrimaryStoreCurrencyAsync(
                    tierPriceWithDiscountBase, await _workContext.GetWorkingCurrencyAsync());

                minPossiblePriceWithDiscount = Math.Min(minPossiblePriceWithDiscount, minPossibleTierPriceWithDiscount);
                finalPriceWithDiscount = minPossiblePriceWithDiscount;
            }

            return new Tuple<decimal, decimal>(finalPriceWithoutDiscount, finalPriceWithDiscount);
        }

        #endregion
    }
}
