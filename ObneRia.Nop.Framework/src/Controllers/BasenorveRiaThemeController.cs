/*
 * Supplies shared storefront behaviour for theme controllers, mainly cart-item removal actions and
 * builders for product attribute models whose values appear as colour or image squares. Services
 * are not injected. Each property resolves its service from EngineContext.Current on first access
 * and keeps it in a private field for the rest of that controller instance.
 * RetrieveProductAttributeModelsWithColorSquaresAsync loads the requested products and picks one
 * matching attribute mapping per product. It hands each mapping to
 * PrepareProductAttributeValuesModelAsync, which localizes names, adds price adjustments when the
 * customer may see prices, and attaches picture models from the static cache.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Tax;
using Nop.Web.Factories;
using Nop.Web.Framework.Themes;
using Nop.Web.Infrastructure.Cache;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Media;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Framework.Helpers;
using ObneRia.Nop.Services.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Framework.Controllers
{
    /// <summary>
    /// Abstract, so it only ever runs as the base of a concrete theme controller, which must pass
    /// its plugin system name through the protected constructor.
    /// </summary>
    public abstract class BasenorveRiaThemeController : global::Nop.Web.Controllers.BasePublicController
    {
        #region Fields

        /// <summary>
        /// Key template with three positional slots; it is static and shared by every derived
        /// controller, so a change here alters the keys all of them produce.
        /// </summary>
        protected static string ManufacturerProductsCountCacheKey = "obneria.nop.pres.manufacturer.numberofproducts-{0}-{1}-{2}";
        /// <summary>
        /// Same three-slot layout as the manufacturer template, kept under a different prefix so
        /// the two kinds of count never collide in the cache.
        /// </summary>
        protected static string VendorProductsCountCacheKey = "obneria.nop.pres.vendor.numberofproducts-{0}-{1}-{2}";

        /// <summary>
        /// Set once in the constructor and readonly, unlike the service fields below, which stay
        /// null until their property is first read.
        /// </summary>
        private readonly string _pluginSystemName;
        /// <summary>
        /// Backing field for StaticCacheManager; none of these service fields is assigned anywhere
        /// except inside its own lazy property getter.
        /// </summary>
        private IStaticCacheManager _staticCacheManager;
        private IWebHelper _webHelper;
        private IStoreContext _storeContext;
        private IWorkContext _workContext;
        private ICategoryServicenorveRia _categoryServicenorveRia;
        private IProductService _productService;
        private IProductsCountServicenorveRia _productsCountService;
        private IPictureService _pictureService;
        private IPriceCalculationService _priceCalculationService;
        private ITaxService _taxService;
        private ICurrencyService _currencyService;
        private IPermissionService _permissionService;
        private IProductAttributeService _productAttributeService;
        private IPriceFormatter _priceFormatter;
        private ICustomCssHelper _customCssHelper;
        private ISettingService _settingService;
        private IThemeContext _themeContext;
        private IShoppingCartService _shoppingCartService;
        private ICategoryService _categoryService;
        private ICatalogModelFactory _catalogModelFactory;
        private ILocalizationService _localizationService;
        private IUrlRecordService _urlRecordService;
        private MediaSettings _mediaSettings;
        private CatalogSettings _catalogSettings;

        #endregion

        #region Properties

        /// <summary>
        /// Protected, unlike the other service properties, so derived controllers can reach the
        /// same cache instance; the first read resolves it and later reads reuse the stored
        /// reference.
        /// </summary>
        protected IStaticCacheManager StaticCacheManager
        {
            get
            {
                if (this._staticCacheManager == null)
                {
                    this._staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
                }

                return this._staticCacheManager;
            }
        }

        private IWebHelper WebHelper
        {
            get
            {
                if (this._webHelper == null)
                {
                    this._webHelper = EngineContext.Current.Resolve<IWebHelper>();
                }

                return this._webHelper;
            }
        }

        private IStoreContext StoreContext
        {
            get
            {
                if (this._storeContext == null)
                {
                    this._storeContext = EngineContext.Current.Resolve<IStoreContext>();
                }

                return this._storeContext;
            }
        }

        private IWorkContext WorkContext
        {
            get
            {
                if (this._workContext == null)
                {
                    this._workContext = EngineContext.Current.Resolve<IWorkContext>();
                }

                return this._workContext;
            }
        }

        private IPictureService PictureService
        {
            get
            {
                if (this._pictureService == null)
                {
                    this._pictureService = EngineContext.Current.Resolve<IPictureService>();
                }

                return this._pictureService;
            }
        }

        private ICategoryServicenorveRia CategoryServicenorveRia
        {
            get
            {
                if (this._categoryServicenorveRia == null)
                {
                    this._categoryServicenorveRia = EngineContext.Current.Resolve<ICategoryServicenorveRia>();
                }

                return this._categoryServicenorveRia;
            }
        }

        private IProductService ProductService
        {
            get
            {
                if (this._productService == null)
                {
                    this._productService = EngineContext.Current.Resolve<IProductService>();
                }

                return this._productService;
            }
        }

        private IProductsCountServicenorveRia ProductsCountService
        {
            get
            {
                if (this._productsCountService == null)
                {
                    this._productsCountService = EngineContext.Current.Resolve<IProductsCountServicenorveRia>();
                }

                return this._productsCountService;
            }
        }

        private IPriceCalculationService PriceCalculationService
        {
            get
            {
                if (this._priceCalculationService == null)
                {
                    // Assigns and returns in one expression, which gives the same result as the
                    // assign-then-return form used by the earlier properties.
                    return this._priceCalculationService = EngineContext.Current.Resolve<IPriceCalculationService>();
                }

                return this._priceCalculationService;
            }
        }

        private ITaxService TaxService
        {
            get
            {
                if (this._taxService == null)
                {
                    return this._taxService = EngineContext.Current.Resolve<ITaxService>();
                }

                return this._taxService;
            }
        }

        private ICurrencyService CurrencyService
        {
            get
            {
                if (this._currencyService == null)
                {
                    return this._currencyService = EngineContext.Current.Resolve<ICurrencyService>();
                }

                return this._currencyService;
            }
        }

        private IPermissionService PermissionService
        {
            get
            {
                if (this._permissionService == null)
                {
                    return this._permissionService = EngineContext.Current.Resolve<IPermissionService>();
                }

                return this._permissionService;
            }
        }

        private IProductAttributeService ProductAttributeService
        {
            get
            {
                if (this._productAttributeService == null)
                {
                    return this._productAttributeService = EngineContext.Current.Resolve<IProductAttributeService>();
                }

                return this._productAttributeService;
            }
        }

        private IPriceFormatter PriceFormatter
        {
            get
            {
                if (this._priceFormatter == null)
                {
                    return this._priceFormatter = EngineContext.Current.Resolve<IPriceFormatter>();
                }

                return this._priceFormatter;
            }
        }

        private ICustomCssHelper CustomCssHelper
        {
            get
            {
                if (this._customCssHelper == null)
                {
                    return this._customCssHelper = EngineContext.Current.Resolve<ICustomCssHelper>();
                }

                return this._customCssHelper;
            }
        }

        private ISettingService SettingService
        {
            get
            {
                if (this._settingService == null)
                {
                    return this._settingService = EngineContext.Current.Resolve<ISettingService>();
                }

                return this._settingService;
            }
        }

        private IThemeContext ThemeContext
        {
            get
            {
                if (this._themeContext == null)
                {
                    return this._themeContext = EngineContext.Current.Resolve<IThemeContext>();
                }

                return this._themeContext;
            }
        }

        private IShoppingCartService ShoppingCartService
        {
            get
            {
                if (this._shoppingCartService == null)
                {
                    return this._shoppingCartService = EngineContext.Current.Resolve<IShoppingCartService>();
                }

                return this._shoppingCartService;
            }
        }

        private ICategoryService CategoryService
        {
            get
            {
                if (this._categoryService == null)
                {
                    return this._categoryService = EngineContext.Current.Resolve<ICategoryService>();
                }

                return this._categoryService;
            }
        }

        private ICatalogModelFactory CatalogModelFactory
        {
            get
            {
                if (this._catalogModelFactory == null)
                {
                    return this._catalogModelFactory = EngineContext.Current.Resolve<ICatalogModelFactory>();
                }

                return this._catalogModelFactory;
            }
        }

        private ILocalizationService LocalizationService
        {
            get
            {
                if (this._localizationService == null)
                {
                    this._localizationService = EngineContext.Current.Resolve<ILocalizationService>();
                }

                return this._localizationService;
            }
        }

        private IUrlRecordService UrlRecordService
        {
            get
            {
                if (this._urlRecordService == null)
                {
                    this._urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();
                }

                return this._urlRecordService;
            }
        }

        private MediaSettings MediaSettings
        {
            get
            {
                if (this._mediaSettings == null)
                {
                    this._mediaSettings = EngineContext.Current.Resolve<MediaSettings>();
                }

                return this._mediaSettings;
            }
        }

        private CatalogSettings CatalogSettings
        {
            get
            {
                if (this._catalogSettings == null)
                {
                    this._catalogSettings = EngineContext.Current.Resolve<CatalogSettings>();
                }

                return this._catalogSettings;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the system name is stored; the settings argument is accepted so derived
        /// constructors can keep a common signature.
        /// </summary>
        protected BasenorveRiaThemeController(string pluginSystemName, BasenorveRiaThemeSettings basenorveRiaThemeSettings)
        {
            this._pluginSystemName = pluginSystemName;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Delegates rendering to the view component registered under this name, so the markup and
        /// its data come from that component rather than from this controller.
        /// </summary>
        public ActionResult FlyoutShoppingCart()
        {
            return ViewComponent("FlyoutShoppingCart");
        }

        /// <summary>
        /// Expects a non-null array, because the shared helper iterates it directly once permission
        /// is granted.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ClearCart(int[] shoppingCartIds)
        {
            return await this.RemoveItemsFromCartAsync(shoppingCartIds);
        }

        /// <summary>
        /// Wraps the single id in a one-element array so both actions share one removal path and
        /// one JSON response shape.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> RemoveItemFromCart(int shoppingCartId)
        {
            return await this.RemoveItemsFromCartAsync(new int[] { shoppingCartId });
        }

        /// <summary>
        /// Both outcomes return JSON with a success flag. False means only that the shopping-cart
        /// permission was refused. True is returned even when none of the ids matched an item.
        /// </summary>
        private async Task<JsonResult> RemoveItemsFromCartAsync(int[] shoppingCartIds)
        {
            // The permission check runs before the cart is read, so an unauthorized request
            // deletes nothing.
            if (!(await PermissionService.AuthorizeAsync(StandardPermissionProvider.EnableShoppingCart)))
            {
                return Json(new
                {
                    success = false
                });
            }

            // The cart is loaded once, limited to the current customer, the shopping-cart type and
            // the current store. Ids belonging to other customers, stores or wishlists are never
            // found.
            var cart = await ShoppingCartService.GetShoppingCartAsync(await WorkContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await StoreContext.GetCurrentStoreAsync()).Id);
            foreach (var shoppingCartId in shoppingCartIds)
            {
                // Looks the id up in the loaded list instead of loading the item by id, which
                // keeps deletion scoped to the current customer's cart; unknown ids are skipped
                // silently.
                var cartItem = cart.FirstOrDefault(x => x.Id == shoppingCartId);
                if (cartItem != null)
                {
                    await ShoppingCartService.DeleteShoppingCartItemAsync(cartItem);
                }
            }

            return Json(new
            {
                success = true
            });
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Builds one attribute model for a product from a single mapping. Each attribute value
        /// becomes a value model carrying its localized name, colour, preselection flag, optional
        /// price adjustment text and optional square picture.
        /// </summary>
        protected async Task<ProductDetailsModel.ProductAttributeModel> PrepareProductAttributeValuesModelAsync(
            Product product,
            ProductAttributeMapping colorSquareAttributeMapping)
        {
            // Loads the underlying attribute so its name and description can be localized; the
            // mapping itself supplies the prompt, required flag and control type.
            var productAttribute = await this.ProductAttributeService.GetProductAttributeByIdAsync(colorSquareAttributeMapping.ProductAttributeId);

            var productAttributeModel = new ProductDetailsModel.ProductAttributeModel
            {
                Id = colorSquareAttributeMapping.Id,
                ProductId = product.Id,
                ProductAttributeId = colorSquareAttributeMapping.ProductAttributeId,
                Name = await LocalizationService.GetLocalizedAsync(productAttribute, x => x.Name),
                Description = await LocalizationService.GetLocalizedAsync(productAttribute, x => x.Description),
                TextPrompt = colorSquareAttributeMapping.TextPrompt,
                IsRequired = colorSquareAttributeMapping.IsRequired,
                AttributeControlType = colorSquareAttributeMapping.AttributeControlType
            };

            // Values come in whatever order the attribute service returns them, and the model
            // keeps that order.
            var productAttributeValues = await this.ProductAttributeService.GetProductAttributeValuesAsync(colorSquareAttributeMapping.Id);
            foreach (var attributeValue in productAttributeValues)
            {
                var productAttributeValueModel = new ProductDetailsModel.ProductAttributeValueModel
                {
                    Id = attributeValue.Id,
                    Name = await LocalizationService.GetLocalizedAsync(attributeValue, x => x.Name),
                    ColorSquaresRgb = attributeValue.ColorSquaresRgb,
                    IsPreSelected = attributeValue.IsPreSelected
                };

                //display price if allowed
                if (await this.PermissionService.AuthorizeAsync(StandardPermissionProvider.DisplayPrices))
                {
                    // The store is read inside the loop, once per value, because it is needed for
                    // the price adjustment of each value.
                    var store = await this.StoreContext.GetCurrentStoreAsync();

                    // The adjustment is computed for the current customer and store, so
                    // customer-specific pricing rules can change the result.
                    var attributeValuePriceAdjustment = await this.PriceCalculationService.GetProductAttributeValuePriceAdjustmentAsync(product, attributeValue, await this.WorkContext.GetCurrentCustomerAsync(), store);
                    // The tax service returns a price and a tax rate; only the price is kept, and
                    // it is still in the primary store currency.
                    var (finalPriceWithoutDiscountBase, _) = await this.TaxService.GetProductPriceAsync(product, attributeValuePriceAdjustment);
                    // Converts to the customer's working currency for display, but the sign test
                    // below still uses the unconverted base amount.
                    var finalPriceWithoutDiscount = await this.CurrencyService.ConvertFromPrimaryStoreCurrencyAsync(finalPriceWithoutDiscountBase, await this.WorkContext.GetWorkingCurrencyAsync());

                    // The sign of the base amount chooses the prefix. For example, a base amount
                    // of -2.50 falls to the second branch, and the converted value is negated
                    // before formatting, so the text reads "-" plus a positive formatted amount.
                    if (finalPriceWithoutDiscountBase > decimal.Zero)
                    {
                        productAttributeValueModel.PriceAdjustment = "+" + await this.PriceFormatter.FormatPriceAsync(finalPriceWithoutDiscount, false, false);
                    }
                    else if (finalPriceWithoutDiscountBase < decimal.Zero)
                    {
                        // When the base amount is exactly zero, neither branch runs and
                        // PriceAdjustment stays unset, so no adjustment text is shown.
                        productAttributeValueModel.PriceAdjustment = "-" + await this.PriceFormatter.FormatPriceAsync(-finalPriceWithoutDiscount, false, false);
                    }

                    // The numeric value is set even when it is zero, so it is present whenever
                    // prices may be displayed, whether or not text was produced.
                    productAttributeValueModel.PriceAdjustmentValue = finalPriceWithoutDiscount;
                }

                //picture
                if (attributeValue.ImageSquaresPictureId > 0)
                {
                    //cache
                    var pictureCacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(NopModelCacheDefaults.ProductAttributeImageSquarePictureModelKey,
                        attributeValue.ImageSquaresPictureId,
                        this.WebHelper.IsCurrentConnectionSecured(),
                        (await this.StoreContext.GetCurrentStoreAsync()).Id);

                    // The cache key combines the picture id, whether the connection is secure, and
                    // the store id, so http and https requests and different stores get separate
                    // cached URLs. The factory below runs only on a cache miss.
                    productAttributeValueModel.ImageSquaresPictureModel = await this.StaticCacheManager.GetAsync(pictureCacheKey, async () =>
                    {
                        // When the picture no longer exists, an empty PictureModel is built, and
                        // that empty model is what the cache stores for this key.
                        var picture = await this.PictureService.GetPictureByIdAsync(attributeValue.ImageSquaresPictureId);
                        if (picture == null)
                        {
                            // An empty model rather than null, so views can read its URL
                            // properties without a null check.
                            return new PictureModel();
                        }

                        //create model
                        return new PictureModel
                        {
                            FullSizeImageUrl = await this.PictureService.GetPictureUrlAsync(picture.Id),
                            ImageUrl = await this.PictureService.GetPictureUrlAsync(picture.Id, this.MediaSettings.ImageSquarePictureSize)
                        };
                    });
                }

                // Copied regardless of the square picture above; this is the value's linked
                // product picture, a separate id from ImageSquaresPictureId.
                productAttributeValueModel.PictureId = attributeValue.PictureId;

                // Every value is added, whether or not prices or pictures were attached to it.
                productAttributeModel.Values.Add(productAttributeValueModel);
            }

            return productAttributeModel;
        }

        /// <summary>
        /// Returns at most one attribute model per distinct product. Products lacking a
        /// colour-square or image-square mapping for the given attribute id are left out, so the
        /// result can be shorter than the input or empty.
        /// </summary>
        protected async Task<IList<ProductDetailsModel.ProductAttributeModel>> RetrieveProductAttributeModelsWithColorSquaresAsync(
             int[] productIds,
             int productAttributeId)
        {
            // Matches a mapping only when both conditions hold: the control type is ImageSquares
            // or ColorSquares, and it points at the requested attribute id. Any other control type
            // for that attribute is ignored.
            Func<ProductAttributeMapping, bool> db = (x) =>
                        (x.AttributeControlType == AttributeControlType.ImageSquares ||
                        x.AttributeControlType == AttributeControlType.ColorSquares)
                        && x.ProductAttributeId == productAttributeId;

            // Duplicate ids are removed before loading. For example, [5, 5, 7] becomes [5, 7], so
            // product 5 produces one model, not two.
            var productCollection = await ProductService.GetProductsByIdsAsync(productIds.Distinct().ToArray());
            var productAttributesWithColorSquares = new List<ProductDetailsModel.ProductAttributeModel>();

            foreach (var product in productCollection)
            {
                // Mappings are fetched per product inside the loop, so the number of
                // attribute-service calls grows with the number of distinct products.
                var mappedProductAttributes = await ProductAttributeService.GetProductAttributeMappingsByProductIdAsync(product.Id);
                // Only the first matching mapping is used; if a product has several for the same
                // attribute id, the others are ignored.
                var colorSquareAttributeMapping = mappedProductAttributes.FirstOrDefault(db);

                if (colorSquareAttributeMapping != null)
                {
                    // Awaited one product at a time, so the output keeps the order in which the
                    // product service returned the products.
                    var productAttributeWithColorSquares = await this.PrepareProductAttributeValuesModelAsync(product, colorSquareAttributeMapping);

                    productAttributesWithColorSquares.Add(productAttributeWithColorSquares);
                }
            }

            return productAttributesWithColorSquares;
        }
        #endregion
    }
}
