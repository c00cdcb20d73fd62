/*
 * Serves a one-page checkout page that stands in for the standard checkout when the plugin's
 * setting allows it, and a JSON action that removes a single cart line. The page action can add a
 * product given in the route to the cart, sends guests to a login challenge when the rules require
 * it, and builds a model with the item count, a no-shipping-methods flag and the view components
 * of button-style payment methods. The delete action and the page action share state through the
 * TempData key "deletedProductId": a deletion records the product id, and the next page load reads
 * it and then clears it. The controller derives from ShoppingCartController and passes a subset of
 * its injected services and settings to that base.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Html;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Shipping;
using Nop.Services.Stores;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Factories;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Models.Common;
using ObneRia.Nop.Plugins.RealOnePageCheckout.ActionAttributes;
using ObneRia.Nop.Plugins.RealOnePageCheckout.ActionResults;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Domain.Settings;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Managers;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public;
using ObneRia.Nop.Plugins.RealOnePageCheckout.Services;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public partial class RealOnePageCheckoutController : ShoppingCartController
    {
        #region Fields

        /// <summary>
        /// Each dependency field is assigned once in the constructor and only read afterwards, so
        /// the controller holds no per-request state of its own apart from what it reads through
        /// TempData.
        /// </summary>
        private readonly IAddressAttributeParser _addressAttributeParser;
        private readonly IAddressAttributeService _addressAttributeService;
        private readonly IAddressModelFactory _addressModelFactory;
        private readonly IAddressService _addressService;
        private readonly AddressSettings _addressSettings;
        private readonly PaymentSettings _paymentSettings;
        private readonly CustomerSettings _customerSettings;
        private readonly ICheckoutAttributeParser _checkoutAttributeParser;
        private readonly ICheckoutAttributeService _checkoutAttributeService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly ICheckoutModelFactory _checkoutModelFactory;
        private readonly ICustomerService _customerService;
        private readonly IDiscountService _discountService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly IGiftCardService _giftCardService;
        private readonly RewardPointsSettings _rewardPointsSettings;
        private readonly IRewardPointService _rewardPointService;
        private readonly IOrderService _orderService;
        private readonly IOrderProcessingService _orderProcessingService;
        private readonly IOrderServicenorveRia _orderServicenorveRia;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly IPaymentPluginManager _paymentPluginManager;
        private readonly IPaymentService _paymentService;
        private readonly IPickupPluginManager _pickupPluginManager;
        private readonly IPriceFormatter _priceFormatter;
        private readonly IProductService _productService;
        private readonly ISecurityRequestManager _securityRequestManager;
        private readonly IShippingPluginManager _shippingPluginManager;
        private readonly IShippingService _shippingService;
        private readonly IShoppingCartModelFactory _shoppingCartModelFactory;
        private readonly IShoppingCartService _shoppingCartService;
        private readonly IStateProvinceService _stateProvinceService;
        private readonly IStoreContext _storeContext;
        private readonly IStoreMappingService _storeMappingService;
        private readonly ITaxService _taxService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly ILocalizationService _localizationService;
        private readonly IWebHelper _webHelper;
        private readonly IWorkContext _workContext;
        private readonly IWorkflowMessageService _workflowMessageService;
        private readonly LocalizationSettings _localizationSettings;
        private readonly TaxSettings _taxSettings;
        /// <summary>
        /// Supplies CheckoutDisabled and AnonymousCheckoutAllowed, which decide whether the
        /// one-page checkout is offered and whether a guest may use it.
        /// </summary>
        private readonly OrderSettings _orderSettings;
        private readonly ShippingSettings _shippingSettings;
        /// <summary>
        /// Plugin settings; EnableRealOnePageCheckout switches the one-page checkout on, and when
        /// it is off the page action falls back to the standard checkout route.
        /// </summary>
        private readonly RealOnePageCheckoutSettings _realOnePageCheckoutSettings;

        #endregion

        #region Ctor

        /// <summary>
        /// The base ShoppingCartController receives the shared services it needs through base(...).
        /// The ones this class also uses are stored again in its own private fields, and several
        /// plugin-only services (payment, shipping and pickup plugin managers, address services)
        /// are kept only here.
        /// </summary>
        public RealOnePageCheckoutController(ISecurityRequestManager securityRequestManager,
            ICheckoutModelFactory checkoutModelFactory,
            IAddressModelFactory addressModelFactory,
            IOrderService orderService,
            IOrderProcessingService orderProcessingService,
            IPaymentService paymentService,
            IOrderTotalCalculationService orderTotalCalculationService,
            ICountryService countryService,
            IStateProvinceService stateProvinceService,
            IAddressAttributeParser addressAttributeParser,
            IAddressAttributeService addressAttributeService,
            IOrderServicenorveRia orderServicenorveRia,
            IRewardPointService rewardPointService,
            IStoreMappingService storeMappingService,
            AddressSettings addressSettings,
            RewardPointsSettings rewardPointsSettings,
            TaxSettings taxSettings,
            LocalizationSettings localizationSettings,
            ShippingSettings shippingSettings,
            RealOnePageCheckoutSettings realOnePageCheckoutSettings,
            PaymentSettings paymentSettings,
            IAddressService addressService,
            IPaymentPluginManager paymentPluginManager,
            IShippingPluginManager shippingPluginManager,
            IPickupPluginManager pickupPluginManager,
            CaptchaSettings captchaSettings,
            CustomerSettings customerSettings,
            ICheckoutAttributeParser checkoutAttributeParser,
            ICheckoutAttributeService checkoutAttributeService,
            ICurrencyService currencyService,
            ICustomerActivityService customerActivityService,
            ICustomerService customerService,
            IDiscountService discountService,
            IDownloadService downloadService,
            IGenericAttributeService genericAttributeService,
            IGiftCardService giftCardService,
            ILocalizationService localizationService,
            INopFileProvider fileProvider,
            INotificationService notificationService,
            IPermissionService permissionService,
            IPictureService pictureService,
            IPriceFormatter priceFormatter,
            IProductAttributeParser productAttributeParser,
            IProductAttributeService productAttributeService,
            IProductService productService,
            IShippingService shippingService,
            IShoppingCartModelFactory shoppingCartModelFactory,
            IShoppingCartService shoppingCartService,
            IStaticCacheManager staticCacheManager,
            IStoreContext storeContext,
            ITaxService taxService,
            IUrlRecordService urlRecordService,
            IWebHelper webHelper,
            IWorkContext workContext,
            IWorkflowMessageService workflowMessageService,
            MediaSettings mediaSettings,
            OrderSettings orderSettings,
            ShoppingCartSettings shoppingCartSettings,
            IHtmlFormatter htmlFormatter) : 
            base(captchaSettings,
            customerSettings,
            checkoutAttributeParser,
            checkoutAttributeService,
            currencyService,
            customerActivityService,
            customerService,
            discountService,
            downloadService,
            genericAttributeService,
            giftCardService,
            htmlFormatter,
            localizationService,
            fileProvider,
            notificationService,
            permissionService,
            pictureService,
            priceFormatter,
            productAttributeParser,
            productAttributeService,
            productService,
            shippingService,
            shoppingCartModelFactory,
            shoppingCartService,
            staticCacheManager,
            storeContext,
            taxService,
            urlRecordService,
            webHelper,
            workContext,
            workflowMessageService,
            mediaSettings,
            orderSettings,
            shoppingCartSettings,
            shippingSettings)
        {
            _securityRequestManager = securityRequestManager;
            _shoppingCartModelFactory = shoppingCartModelFactory;
            _staticCacheManager = staticCacheManager;
            _checkoutModelFactory = checkoutModelFactory;
            _addressModelFactory = addressModelFactory;
            _orderService = orderService;
            _orderProcessingService = orderProcessingService;
            _workflowMessageService = workflowMessageService;
            _discountService = discountService;
            _customerService = customerService;
            _genericAttributeService = genericAttributeService;
            _shoppingCartService = shoppingCartService;
            _taxService = taxService;
            _webHelper = webHelper;
            _paymentService = paymentService;
            _priceFormatter = priceFormatter;
            _productService = productService;
            _currencyService = currencyService;
            _orderTotalCalculationService = orderTotalCalculationService;
            _storeContext = storeContext;
            _countryService = countryService;
            _stateProvinceService = stateProvinceService;
            _localizationService = localizationService;
            _workContext = workContext;
            _addressAttributeParser = addressAttributeParser;
            _addressAttributeService = addressAttributeService;
            _giftCardService = giftCardService;
            _shippingService = shippingService;
            _checkoutAttributeParser = checkoutAttributeParser;
            _checkoutAttributeService = checkoutAttributeService;
            _orderServicenorveRia = orderServicenorveRia;
            _rewardPointService = rewardPointService;
            _storeMappingService = storeMappingService;
            _customerSettings = customerSettings;
            _addressSettings = addressSettings;
            _rewardPointsSettings = rewardPointsSettings;
            _taxSettings = taxSettings;
            _localizationSettings = localizationSettings;
            _orderSettings = orderSettings;
            _shippingSettings = shippingSettings;
            _realOnePageCheckoutSettings = realOnePageCheckoutSettings;
            _paymentSettings = paymentSettings;
            _addressService = addressService;
            _paymentPluginManager = paymentPluginManager;
            _shippingPluginManager = shippingPluginManager;
            _pickupPluginManager = pickupPluginManager;
        }

        #endregion

        /// <summary>
        /// Expression-bodied, so each read builds a new CacheKey. The key text has three {n} slots,
        /// and any caller must format it with three matching arguments so entries for different
        /// inputs do not collide.
        /// </summary>
        public static CacheKey CHECKOUT_STATEPROVINCES_BY_COUNTRY_MODEL_CACHE_KEY => new CacheKey("onepage-checkout-cache-stateprovinces-bycountry-{0}-{1}-{2}");

        #region Methods

        /// <summary>
        /// Wraps data in the plugin's CamelCaseJsonResult so JSON actions share one result type.
        /// </summary>
        protected JsonResult CamelCaseJson(object data) => new CamelCaseJsonResult(data);
        /// <summary>
        /// Sends a permanent (301) redirect to the route named "RealOnePageCheckout", so clients
        /// that follow it end up at the page action below.
        /// </summary>
        public ActionResult RealOnePageCheckoutBackwardCompatibility() => RedirectToRoutePermanent("RealOnePageCheckout");
        /// <summary>
        /// Renders only the FlyoutShoppingCart view component, which lets the page refresh the
        /// flyout cart without a full reload.
        /// </summary>
        public ActionResult NopOPCFlyoutCart() => ViewComponent("FlyoutShoppingCart");

        [NoCache]
        public async Task<ActionResult> RealOnePageCheckout(int productId)
        {
            // If either check fails, the customer goes to the standard "Checkout" route, and none
            // of the steps below run.
            if (!_realOnePageCheckoutSettings.EnableRealOnePageCheckout || _orderSettings.CheckoutDisabled)
                return RedirectToRoute("Checkout");

            var customer = await _workContext.GetCurrentCustomerAsync();

            var _shoppingCartType = ShoppingCartType.ShoppingCart;

            // The value is unboxed with a cast to int, so it must have been stored as an int, as
            // DeleteShoppingCartItem does. When the key is absent, 0 is used, which never equals a
            // positive productId.
            var deletedProId = TempData["deletedProductId"] == null ? 0 : (int)TempData["deletedProductId"];
            // Passing productId narrows the query to cart lines for that product, so an empty
            // result means the product is not in the cart yet.
            var productCarts = await _shoppingCartService.GetShoppingCartAsync(customer, _shoppingCartType, (await _storeContext.GetCurrentStoreAsync()).Id, productId);
            // Adds the product only when an id was given, it is not already in the cart, and it
            // was not just deleted. For example, with the URL carrying productId 5, if the
            // customer removes product 5 through DeleteShoppingCartItem, TempData holds 5. On the
            // next load the cart has no line for 5, but deletedProId equals 5, so the product is
            // not added back.
            if ((productId > 0) &&
                (productCarts.Count == 0)
                && deletedProId != productId)
            {
                var product = await _productService.GetProductByIdAsync(productId);
                int? storeId = _storeContext.GetCurrentStore()?.Id;
                // Adds one unit with no attributes, no entered price and no rental dates. The
                // final true also adds required products, and if the product id matches nothing,
                // the step is skipped.
                if (product != null)
                    await _shoppingCartService.AddToCartAsync(customer, product, _shoppingCartType, storeId.Value, null, 0, null, null, 1, true);
            }
            // Clearing the marker after one page load means a later visit with the same productId
            // will add the product again.
            if (TempData["deletedProductId"] != null)
                TempData["deletedProductId"] = null;
            // The full cart is read again after the possible add, so the count and the checks
            // below include a product added in this request.
            IList<ShoppingCartItem> cart = await _shoppingCartService.GetShoppingCartAsync(customer, _shoppingCartType, (await _storeContext.GetCurrentStoreAsync()).Id);

            // Thanks to &&, the database check for downloadable products runs only when the
            // registration setting is on.
            var downloadableProductsRequireRegistration = _customerSettings.RequireRegistrationForDownloadableProducts && await _productService.HasAnyDownloadableProductAsync(cart.Select(ci => ci.ProductId).ToArray());
            // Because | binds tighter than &&, this reads as guest && (anonymous checkout off |
            // downloadables need registration). A registered customer is never challenged here,
            // while a guest is challenged if either condition holds.
            if ((await _customerService.IsGuestAsync(await _workContext.GetCurrentCustomerAsync()))
                && !_orderSettings.AnonymousCheckoutAllowed
                | downloadableProductsRequireRegistration)
                return Challenge();

            await InitAsync();

            // TotalProducts counts cart lines, not units. Two lines with a quantity of 3 each give
            // 2.
            var model = new RealOnePageCheckoutModel
            {
                TotalProducts = cart.Count
            };

            // Shipping plugins are examined only for carts that need shipping, so carts made only
            // of items that don't ship never show the message.
            if (await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart))
            {
                var shippingMethods = await _shippingPluginManager.LoadActivePluginsAsync(await _workContext.GetCurrentCustomerAsync(), (await _storeContext.GetCurrentStoreAsync()).Id);
                // For example, a cart that needs shipping, with zero active shipping plugins and
                // in-store pickup turned off, shows the message. Turning pickup on hides it even
                // with no plugins.
                model.ShowNoShippingMethodsMessage = shippingMethods.Any() == false && !_shippingSettings.AllowPickupInStore;
            }

            var paymentMethods = await _paymentPluginManager.LoadActivePluginsAsync(await _workContext.GetCurrentCustomerAsync(), (await _storeContext.GetCurrentStoreAsync()).Id);
            // Keeps only active button-type payment plugins that do not hide themselves for this
            // cart. Each plugin's HidePaymentMethodAsync is awaited in turn before the list is
            // built.
            var buttonPaymentMethods = (await paymentMethods.Where(pm => pm.PaymentMethodType == PaymentMethodType.Button).WhereAwait(async pm => !await pm.HidePaymentMethodAsync(cart)).ToListAsync()).Where(pm => pm.PaymentMethodType == PaymentMethodType.Button).ToList();

            foreach (var pm in buttonPaymentMethods)
            {
                // A recurring cart cannot use a button method whose RecurringPaymentType is
                // NotSupported, so that method is left off the page.
                if (await _shoppingCartService.ShoppingCartIsRecurringAsync(cart) && pm.RecurringPaymentType == RecurringPaymentType.NotSupported)
                {
                    continue;
                }

                // The view shows these component names in the order the plugin manager returned
                // the plugins.
                model.ButtonPaymentMethodViewComponentNames.Add(pm.GetPublicViewComponentName());
            }

            // The view is named explicitly, so it is found no matter what the action name is.
            return View("RealOnePageCheckout", model);
        }
        
        /// <summary>
        /// The item id comes from a JSON request body, and this action skips antiforgery token
        /// validation, so it accepts posts that carry no token.
        /// </summary>
        [HttpPost]
        [IgnoreAntiforgeryToken]
        public async Task<JsonResult> DeleteShoppingCartItem([FromBody] ShoppingCartItemModel model)
        {
            // Only the current customer's shopping cart in the current store is searched, so an id
            // from another cart or an unknown id matches nothing.
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(),
                ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            // When no line matches, nothing is deleted and the response still reports the current
            // count.
            var shoppingCartItem = cart.FirstOrDefault(x => x.Id == model.CartItemId);

            if (shoppingCartItem != null)
            {
                // The product id is saved before the line is deleted, so the next page load will
                // not add that product back from its productId route value.
                TempData["deletedProductId"] = shoppingCartItem.ProductId;
                // Deletes without resetting checkout data (false), while the true flag asks the
                // service to keep only checkout attributes that still apply to the remaining cart.
                await _shoppingCartService.DeleteShoppingCartItemAsync(shoppingCartItem, false, true);
            }
            // The cart is read again after deletion, so the count returned reflects the removal.
            cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(),
                ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);

            // Once the cart is empty, the customer's stored checkout attributes for this store are
            // set to null, so old selections do not carry over to a new cart.
            if (cart.Count == 0)
            {
                await _genericAttributeService.SaveAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.CheckoutAttributes, null, (await _storeContext.GetCurrentStoreAsync()).Id);
            }

            // The response is a single-entry object holding the remaining line count. For example,
            // deleting one of three lines returns 2, and deleting the last line returns 0.
            var cna = new Dictionary<string, int>
            {
                { "CartItemsCount", cart.Count }
            };

            return CamelCaseJson(cna);
        }

        #endregion
    }
}
