/*
 * Evaluates one product condition statement against a product. CheckStatementAsync rejects
 * statements whose ConditionType is not Product, builds an operator for the statement, then picks
 * a private check by the ConditionProperty number. Each check reads a value from the product or
 * from a Nop service, turns it into a string and passes it, with the statement's string Value, to
 * that operator, which decides the comparison. Nop services are resolved lazily from the engine
 * container and cached per instance. CheckOverridesAsync separately reports a per-product include
 * or exclude override for a whole condition, or null when there is none.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Directory;
using Nop.Services.Orders;
using Nop.Services.Stores;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Services;
using Product = Nop.Core.Domain.Catalog.Product;

namespace ObneRia.Nop.Conditions.Helpers
{
    public class ProductConditionTypeChecker<T> : IConditionTypeChecker<BaseEntity> where T : Product
    {
        #region Fields

        /// <summary>
        /// Backing fields for the lazy properties below. Each stays null until its property is
        /// first read, then keeps the resolved instance for the life of this checker.
        /// </summary>
        private IStoreContext _storeContext;
        private ICategoryService _categoryService;
        private IManufacturerService _manufacturerService;
        private IProductService _productService;
        private ICurrencyService _currencyService;
        private IWorkContext _workContext;
        private IProductPriceService _productPriceService;
        private IStoreMappingService _storeMappingService;
        private IPriceCalculationService _priceCalculationService;
        private IConditionService _conditionService;
        private IShoppingCartService _shoppingCartService;
        /// <summary>
        /// Assigned by CheckStatementAsync just before it dispatches. Every private check reads
        /// this field instead of taking the operator as a parameter, so those checks depend on
        /// CheckStatementAsync having set it for the current statement.
        /// </summary>
        private IOperator _operator;
        private IOperatorFactory _operatorFactory;

        #endregion


        #region Properties

        /// <summary>
        /// Like the other service properties, this resolves from EngineContext on first access and
        /// stores the result in its field, so later reads on the same instance reuse that object.
        /// </summary>
        public IStoreContext StoreContext
        {
            get
            {
                return this._storeContext ?? (this._storeContext = EngineContext.Current.Resolve<IStoreContext>());
            }
        }
        public ICategoryService CategoryService
        {
            get
            {
                return this._categoryService ?? (this._categoryService = EngineContext.Current.Resolve<ICategoryService>());
            }
        }
        public IManufacturerService ManufacturerService
        {
            get
            {
                return this._manufacturerService ?? (this._manufacturerService = EngineContext.Current.Resolve<IManufacturerService>());
            }
        }
        public IProductService ProductService
        {
            get
            {
                return this._productService ?? (this._productService = EngineContext.Current.Resolve<IProductService>());
            }
        }
        public ICurrencyService CurrencyService
        {
            get
            {
                return this._currencyService ?? (this._currencyService = EngineContext.Current.Resolve<ICurrencyService>());
            }
        }
        public IWorkContext WorkContext
        {
            get
            {
                return this._workContext ?? (this._workContext = EngineContext.Current.Resolve<IWorkContext>());
            }
        }
        private IProductPriceService ProductPriceService
        {
            get
            {
                return this._productPriceService ?? (this._productPriceService = EngineContext.Current.Resolve<IProductPriceService>());
            }
        }
        private IStoreMappingService StoreMappingService
        {
            get
            {
                return this._storeMappingService ?? (this._storeMappingService = EngineContext.Current.Resolve<IStoreMappingService>());
            }
        }
        public IPriceCalculationService PriceCalculationService
        {
            get
            {
                return this._priceCalculationService ?? (this._priceCalculationService = EngineContext.Current.Resolve<IPriceCalculationService>());
            }
        }
        public IConditionService ConditionService
        {
            get
            {
                return this._conditionService ?? (this._conditionService = EngineContext.Current.Resolve<IConditionService>());
            }
        }
        public IShoppingCartService ShoppingCartService
        {
            get
            {
                return this._shoppingCartService ?? (this._shoppingCartService = EngineContext.Current.Resolve<IShoppingCartService>());
            }
        }
        /// <summary>
        /// The factory is created directly with new rather than resolved from the container, and it
        /// is then reused for every statement this instance checks.
        /// </summary>
        private IOperatorFactory OperatorFactory
        {
            get
            {
                return this._operatorFactory ?? (this._operatorFactory = new OperatorFactory());
            }
        }

        #endregion

        /// <summary>
        /// Throws ArgumentException for any non-Product statement type. Otherwise it returns the
        /// result of exactly one property check, or false when the property number matches none of
        /// the branches below.
        /// </summary>
        public async Task<bool> CheckStatementAsync(ConditionStatement conditionStatement, BaseEntity entity)
        {
            if (conditionStatement.ConditionType != ConditionType.Product)
            {
                throw new ArgumentException("Condition type is not a product");
            }

            // Cast with as, so a non-Product entity becomes null. The checks read product members
            // without a null test, so callers must pass a Product.
            var product = entity as Product;

            // Must happen before any check runs, because the checks below read _operator rather
            // than receiving it.
            _operator = this.OperatorFactory.CreateOperator(conditionStatement);

            // The raw statement text is handed to the checks unchanged. Only the MinPrice check
            // parses and converts it. All the other checks pass it straight to the operator as a
            // string.
            var value = conditionStatement.Value;
            // The checks are tested one after another and the first matching property returns.
            // Only Category, Manufacturer and Vendor are also given the OperatorType.
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.Category)
            {
                return await CheckCategoryAsync(product, value, conditionStatement.OperatorType);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.Manufacturer)
            {
                return await CheckManufacturerAsync(product, value, conditionStatement.OperatorType);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.ProductAgeHours)
            {
                return CheckAge(product, value);
            }
            // The discount and price-difference checks compare the service's number against Value
            // as written, with no currency conversion, unlike the MinPrice check.
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.DiscountAmmount)
            {
                return await CheckDiscountAmmountAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.DiscountPercentage)
            {
                return await CheckDiscountPercentageAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.PriceDifferenceAmmount)
            {
                return await CheckPriceDifferenceAmmountAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.PriceDifferencePercentage)
            {
                return await CheckPriceDifferencePercentageAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.MinPrice)
            {
                return await CheckPriceAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.Quantity)
            {
                return await CheckQuantityAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.PreOrder)
            {
                return await CheckPreOrderedAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.FreeShipping)
            {
                return await CheckFreeShippingAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.HasSpecialPrice)
            {
                return await CheckSpecialPriceAsync(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.MarkedAsNew)
            {
                return CheckMarkedAsNew(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.Vendor)
            {
                return CheckVendor(product, value, conditionStatement.OperatorType);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.Name)
            {
                return CheckName(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.ShippingEnabled)
            {
                return CheckShippingEnabled(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.IsInCart)
            {
                return await this.CheckIfIsInCart(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.IsInWishlist)
            {
                return await this.CheckIfIsInWishlist(product, value);
            }
            if (conditionStatement.ConditionProperty == (int)ProductConditionProperty.CallForPrice)
            {
                return this.CheckIfCallForPriceEnabled(product, value);
            }

            // An unrecognised property number yields false rather than an exception.
            return false;
        }

        /// <summary>
        /// Returns false when the stored override for this condition and product is Exclude, and
        /// true when it is Include. It returns null when no override exists or its state is
        /// neither, which leaves the decision to the statements.
        /// </summary>
        public async Task<bool?> CheckOverridesAsync(Condition condition, BaseEntity entity)
        {
            bool? checkOverrides = null;
            var product = entity as Product;

            // The product Id is read directly, so entity must be a Product here as well.
            var existingProductOverride = await ConditionService.GetProductOverrideByConditionAndProductIdsAsync(condition.Id, product.Id);
            if (existingProductOverride != null && existingProductOverride.ProductState == OverrideState.Exclude)
            {
                checkOverrides = false;
            }
            else if(existingProductOverride != null && existingProductOverride.ProductState == OverrideState.Include)
            {
                checkOverrides = true; 
            }

            return checkOverrides;
        }

        private async Task<bool> CheckPriceAsync(Product product, string value)
        {
            var productPrice = 0.00M;

            // The minimum price comes from the product price service. The 0.00M initial value is
            // always replaced.
            productPrice = await ProductPriceService.GetMinPriceAsync(product);

            // The configured value is treated as an amount in the primary store currency and
            // converted into the customer's working currency before comparing. For example, 100
            // with a working-currency rate of 1.2 is compared as 120. decimal.Parse uses the
            // invariant culture and throws on non-numeric text.
            var productPriceInPrimaryStoreCurrency = await CurrencyService.ConvertFromPrimaryStoreCurrencyAsync(decimal.Parse(value, CultureInfo.InvariantCulture), await WorkContext.GetWorkingCurrencyAsync());

            // The product's price is the left operand and the converted threshold the right. Both
            // are formatted with the invariant culture, so the decimal point is always ".".
            return _operator.Match(productPrice.ToString(CultureInfo.InvariantCulture), productPriceInPrimaryStoreCurrency.ToString(CultureInfo.InvariantCulture));
        }

        private async Task<bool> CheckQuantityAsync(Product product, string value)
        {
            var productQuantity = await ProductPriceService.GetProductQuantityAsync(product);

            // When the service returns int.MinValue, the check is false for every operator and
            // Match is never called.
            if (productQuantity == int.MinValue)
            {
                return false;
            }

            return _operator.Match(productQuantity.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckPriceDifferencePercentageAsync(Product product, string value)
        {
            var priceDifference = 0.00M;

            // The service's percentage difference between old and new price is the left operand.
            // Value is the right operand, as entered.
            priceDifference = await ProductPriceService.GetOldPriceNewPriceDifferencePercentageAsync(product);

            return _operator.Match(priceDifference.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckPriceDifferenceAmmountAsync(Product product, string value)
        {
            var priceAmmount = 0.00M;
            // Same as the percentage check, but with the absolute old/new price difference.
            priceAmmount = await ProductPriceService.GetOldPriceNewPriceDifferenceValueAsync(product);

            return _operator.Match(priceAmmount.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckDiscountPercentageAsync(Product product, string value)
        {
            var discountPercentage = 0.00M;

            // Uses the largest discount percentage the price service reports for the product.
            discountPercentage = await ProductPriceService.GetMaxDiscountPercentageAsync(product);

            return _operator.Match(discountPercentage.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckDiscountAmmountAsync(Product product, string value)
        {
            var discountAmmount = 0.00M;
            // Uses the largest discount amount the price service reports for the product.
            discountAmmount = await ProductPriceService.GetMaxDiscountValueAsync(product);

            return _operator.Match(discountAmmount.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckManufacturerAsync(Product product, string manufacturerId, OperatorType operatorType)
        {
            var productManufacturers = await ManufacturerService.GetProductManufacturersByProductIdAsync(product.Id);
            // With NotEqualTo, every manufacturer mapping must satisfy the operator. Otherwise one
            // is enough. A product with no manufacturers therefore passes NotEqualTo (All on an
            // empty list is true) and fails every other operator (Any is false).
            return operatorType == OperatorType.NotEqualTo ? productManufacturers.All(x => _operator.Match(x.ManufacturerId.ToString(CultureInfo.InvariantCulture), manufacturerId)) : productManufacturers.Any(x => _operator.Match(x.ManufacturerId.ToString(CultureInfo.InvariantCulture), manufacturerId));
        }

        private async Task<bool> CheckCategoryAsync(Product product, string categoryId, OperatorType operatorType)
        {
            // The second argument is true, Nop's showHidden flag, so hidden category mappings are
            // included.
            var productCategories = await CategoryService.GetProductCategoriesByProductIdAsync(product.Id, true);
            // Same All/Any split as for manufacturers. For example, a product in categories 3 and
            // 7 with Value "3" passes EqualTo through category 3, while under NotEqualTo category
            // 3 makes All fail. A product with no categories passes only NotEqualTo.
            return operatorType == OperatorType.NotEqualTo ? productCategories.All(x => _operator.Match(x.CategoryId.ToString(CultureInfo.InvariantCulture), categoryId)) : productCategories.Any(x => _operator.Match(x.CategoryId.ToString(CultureInfo.InvariantCulture), categoryId));
        }

        private bool CheckAge(Product product, string value)
        {
            // A creation time equal to DateTime.MinValue makes the check false for every operator.
            if (product.CreatedOnUtc == DateTime.MinValue)
            {
                return false;
            }

            // Age in fractional hours. For example, a product created 36 hours 30 minutes ago
            // gives 36.5, formatted as "36.5" for the operator.
            var age = (DateTime.UtcNow - product.CreatedOnUtc).TotalHours;

            return _operator.Match(age.ToString(CultureInfo.InvariantCulture), value);
        }

        private async Task<bool> CheckPreOrderedAsync(Product product, string value)
        {
            var preOrderEnabled = false;

            // If we have a grouped product we need to check if any of the associated products are marked for pre-order
            if (product.ProductType == ProductType.GroupedProduct)
            {
                // Associated products are limited to the current store, so the result can differ
                // between stores.
                var associatedProducts = await ProductService.GetAssociatedProductsAsync(product.Id, storeId: (await StoreContext.GetCurrentStoreAsync()).Id);
                preOrderEnabled = associatedProducts.Any(ap => ap.AvailableForPreOrder);
            }
            else
            {
                preOrderEnabled = product.AvailableForPreOrder;
            }

            // bool.ToString yields "True" or "False", and that text is what the operator compares
            // against Value.
            return _operator.Match(preOrderEnabled.ToString(), value);
        }

        private async Task<bool> CheckFreeShippingAsync(Product product, string value)
        {
            var isFreeShipping = false;

            // If we have a grouped product we need to check if any of the associated products has free shipping
            if (product.ProductType == ProductType.GroupedProduct)
            {
                // As for pre-order, any associated product in the current store with free shipping
                // makes a grouped product count as free shipping.
                var associatedProducts = await ProductService.GetAssociatedProductsAsync(product.Id, storeId: (await StoreContext.GetCurrentStoreAsync()).Id);
                isFreeShipping = associatedProducts.Any(ap => ap.IsFreeShipping);
            }
            else
            {
                isFreeShipping = product.IsFreeShipping;
            }

            return _operator.Match(isFreeShipping.ToString(), value);
        }

        private async Task<bool> CheckSpecialPriceAsync(Product product, string value)
        {
            bool specialPriceState;

            // If we have a grouped product we need to check if any of the associated products has a special price enabled
            if (product.ProductType == ProductType.GroupedProduct)
            {
                var associatedProducts = await ProductService.GetAssociatedProductsAsync(product.Id, storeId: (await StoreContext.GetCurrentStoreAsync()).Id);
                // Stops at the first associated product that has a preferred tier price for
                // quantity 1. The customer and store are fetched again for each associated product
                // tried.
                specialPriceState = await associatedProducts.FirstOrDefaultAwaitAsync(async ap => await ProductService.GetPreferredTierPriceAsync(ap, await WorkContext.GetCurrentCustomerAsync(), await StoreContext.GetCurrentStoreAsync(), 1) != null) != null;
            }
            else
            {
                // A non-null preferred tier price for the current customer and store at quantity 1
                // counts as having a special price.
                specialPriceState = await ProductService.GetPreferredTierPriceAsync(product, await WorkContext.GetCurrentCustomerAsync(), await StoreContext.GetCurrentStoreAsync(), 1) != null;
            }

            return _operator.Match(specialPriceState.ToString(), value);
        }

        private bool CheckMarkedAsNew(Product product, string value)
        {
            // True only when MarkAsNew is set and now falls strictly inside the optional window. A
            // missing start or end leaves that side open. For example, with no start and an end
            // one hour from now, the result is True.
            var isProductMarkedAsNew = product.MarkAsNew &&
                                        (!product.MarkAsNewStartDateTimeUtc.HasValue || product.MarkAsNewStartDateTimeUtc.Value < DateTime.UtcNow) &&
                                        (!product.MarkAsNewEndDateTimeUtc.HasValue || product.MarkAsNewEndDateTimeUtc.Value > DateTime.UtcNow);

            return _operator.Match(isProductMarkedAsNew.ToString(), value);
        }

        private bool CheckVendor(Product product, string vendorId, OperatorType operatorType)
        {
            // The product's VendorId, as invariant text, is the left operand and the statement
            // value the right.
            return _operator.Match(product.VendorId.ToString(CultureInfo.InvariantCulture), vendorId);
        }

        private bool CheckName(Product product, string value)
        {
            // The statement value is the left operand here, and the product Id, not its name, is
            // the right.
            return _operator.Match(value, product.Id.ToString(CultureInfo.InvariantCulture));
        }

        private bool CheckShippingEnabled(Product product, string value)
        {
            return _operator.Match(product.IsShipEnabled.ToString(), value);
        }

        private async Task<bool> CheckIfIsInCart(Product product, string value)
        {
            // Looks only at the current customer's shopping cart in the current store, and is true
            // when any line holds this product.
            var isInCart = (await ShoppingCartService.GetShoppingCartAsync(await WorkContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await StoreContext.GetCurrentStoreAsync()).Id))
                .Any(item => item.ProductId == product.Id);

            return _operator.Match(isInCart.ToString(), value);
        }

        private async Task<bool> CheckIfIsInWishlist(Product product, string value)
        {
            // Same lookup as the cart check, but on the Wishlist cart type.
            var isInWishlist = (await ShoppingCartService.GetShoppingCartAsync(await WorkContext.GetCurrentCustomerAsync(), ShoppingCartType.Wishlist, (await StoreContext.GetCurrentStoreAsync()).Id))
                .Any(item => item.ProductId == product.Id);

            return _operator.Match(isInWishlist.ToString(), value);
        }

        private bool CheckIfCallForPriceEnabled(Product product, string value)
        {
            // The stored CallForPrice flag is compared as "True" or "False".
            var callForPrice = product.CallForPrice;

            return _operator.Match(callForPrice.ToString(), value);
        }
    }
}
