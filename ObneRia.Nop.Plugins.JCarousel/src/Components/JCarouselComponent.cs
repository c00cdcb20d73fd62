/*
 * Renders the JCarousel view component for a widget zone. It loads the carousels assigned to that
 * zone for the current store, builds one JCarouselModel per carousel and passes the list to the
 * "JCarousel" view. When the plugin is disabled or nothing applies, it returns empty content
 * instead. For each carousel, PrepareJCarouselModelAsync copies the item limit and data source
 * type into two instance fields, then fills the items, settings and theme, CSS grid class,
 * responsive breakpoints and arrows selector, in that order. The items come from a switch over the
 * data source type that calls one fetcher per kind, merges in items mapped to the carousel and
 * caps the count. The limit and type live in fields that later steps read and some steps rewrite,
 * so each carousel must be finished before the next one starts.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Tax;
using Nop.Core.Domain.Vendors;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Vendors;
using Nop.Web.Factories;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;
using ObneRia.Nop.Plugins.JCarousel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Caching;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.JCarousel.Models;
using Nop.Core.Domain.Stores;
using ManufacturerModel = Nop.Web.Models.Catalog.ManufacturerModel;
using Nop.Web.Infrastructure.Cache;
using ObneRia.Nop.Plugins.JCarousel.Extensions;
using Nop.Web.Models.Media;
using SubCategoryModel = Nop.Web.Models.Catalog.CategoryModel.SubCategoryModel;

namespace ObneRia.Nop.Plugins.JCarousel.Components
{
    /// <summary>
    /// Registered under the name "JCarousel" and invoked with the widget zone being rendered. Each
    /// carousel in that zone becomes one entry in the view model list.
    /// </summary>
    [ViewComponent(Name = "JCarousel")]
    public class JCarouselComponent : BasenorveRiaComponent
    {
        private readonly IJCarouselService _jCarouselService;
        private readonly IItemsMappingService _itemsMappingService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IAclService _aclService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IVendorService _vendorService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly IPictureService _pictureService;
        private readonly ILocalizationService _localizationService;
        private readonly IWebHelper _webHelper;
        private readonly IRecentlyViewedProductsService _recentlyViewedProductsService;
        private readonly IOrderReportService _orderReportService;
        private readonly ISettingService _settingService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IProductModelFactory _productModelFactory;
        private readonly MediaSettings _mediaSettings;
        private readonly VendorSettings _vendorSettings;
        private readonly JCarouselGeneralSettings _jCarouselGeneralSettings;
        private readonly IShoppingCartService _shoppingCartService;
        /// <summary>
        /// Item limit for the carousel being prepared. SetNumberOfItems resets it for every
        /// carousel, and negative settings become 0. Fetchers read it as a page size or a cut-off,
        /// and the trim after the data-source switch reads it as well.
        /// </summary>
        private int _numberOfItems;
        /// <summary>
        /// Data source type for the carousel being prepared. CreateCustomDataSourceAsync can
        /// replace it with the kind of item actually found. PrepareJCarouselDataSourceClass reads
        /// it afterwards, and the cached JCarouselSimpleModel carries it so that a cache hit
        /// restores the same value.
        /// </summary>
        private string _jCarouselDataSource;

        /// <summary>
        /// Stores the injected services and settings. The preparation methods below share them for
        /// every carousel rendered in this request.
        /// </summary>
        public JCarouselComponent(ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IProductService productService,
            IVendorService vendorService,
            IProductTemplateService productTemplateService,
            IWorkContext workContext,
            IStoreContext storeContext,
            IPictureService pictureService,
            ILocalizationService localizationService,
            IWebHelper webHelper,
            IRecentlyViewedProductsService recentlyViewedProductsService,
            IOrderReportService orderReportService,
            IAclService aclService,
            IStoreMappingService storeMappingService,
            ISettingService settingService,
            IStaticCacheManager cacheManager,
            IJCarouselService jCarouselService,
            IItemsMappingService itemsMappingService,
            IProductModelFactory productModelFactory,
            IStaticCacheManager staticCacheManager,
            MediaSettings mediaSettings,
            VendorSettings vendorSettings,
            JCarouselGeneralSettings jCarouselGeneralSettings,
            IShoppingCartService shoppingCartService)
        {
            this._jCarouselService = jCarouselService;
            this._itemsMappingService = itemsMappingService;
            this._jCarouselGeneralSettings = jCarouselGeneralSettings;
            this._staticCacheManager = staticCacheManager;
            this._storeMappingService = storeMappingService;
            this._aclService = aclService;
            this._categoryService = categoryService;
            this._manufacturerService = manufacturerService;
            this._vendorService = vendorService;
            this._workContext = workContext;
            this._storeContext = storeContext;
            this._productService = productService;
            this._pictureService = pictureService;
            this._localizationService = localizationService;
            this._webHelper = webHelper;
            this._recentlyViewedProductsService = recentlyViewedProductsService;
            this._orderReportService = orderReportService;
            this._mediaSettings = mediaSettings;
            this._vendorSettings = vendorSettings;
            this._settingService = settingService;
            this._productModelFactory = productModelFactory;
            this._shoppingCartService = shoppingCartService;
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone)
        {
            // A disabled plugin renders nothing at all, before any store or database lookup is
            // made.
            if (!this._jCarouselGeneralSettings.Enable)
            {
                return Content(string.Empty);
            }

            var currentStoreId = (await this._storeContext.GetCurrentStoreAsync()).Id;

            // The key combines the widget zone and the store id because the cached list is already
            // filtered by store mapping. A list built for one store must not be served to another.
            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(CacheKeys.CarouselWidgetByWidgetZoneKey, widgetZone, currentStoreId);
            // On a cache miss, the factory loads the zone's carousels and keeps only those the
            // store mapping authorizes for the current store. The resulting list is what gets
            // cached.
            var carousels = await this._staticCacheManager.GetAsync(cacheKey,
                                        async () => await (await this._jCarouselService.GetCarouselsByWidgetZoneAsync(widgetZone))
                                        .WhereAwait(async x => await this._storeMappingService.AuthorizeAsync(x)).ToListAsync());
            if (carousels.Count > 0)
            {
                // SelectAwait awaits each carousel before starting the next. This matters because
                // PrepareJCarouselModelAsync overwrites the shared _numberOfItems and
                // _jCarouselDataSource fields for every carousel.
                var jCarouselModels = await carousels.SelectAwait(async x => await PrepareJCarouselModelAsync(x)).ToListAsync();
                if (jCarouselModels.Count > 0)
                {
                    return View("JCarousel", jCarouselModels);
                }
            }

            // We should return an empty string if there are no JCarousels or they is not mapped to a current store.
            return Content(string.Empty);
        }

        /// <summary>
        /// Must run before any item fetching. Every fetcher and the final trim read _numberOfItems,
        /// and the grid class depends on _jCarouselDataSource.
        /// </summary>
        private void InitializeFields(Carousel jCarousel)
        {
            this.SetNumberOfItems(jCarousel);
            this._jCarouselDataSource = jCarousel.DataSourceType;
        }

        private async Task<JCarouselModel> PrepareJCarouselModelAsync(Carousel jCarousel)
        {
            var jCarouselModel = new JCarouselModel();
            // Fields are set first, so the product step sees this carousel's limit and type rather
            // than the previous carousel's values.
            this.InitializeFields(jCarousel);
            // Items come before the grid class because a "None" source can rewrite
            // _jCarouselDataSource to the kind of item it found.
            await this.PrepareJCarouselProductsModelAsync(jCarousel, jCarouselModel);
            // Settings come before the breakpoint and arrow lookups because this step sets
            // model.Theme, and both lookups build their setting keys from it.
            await this.PrepareJCarouselSettingsModelAsync(jCarousel, jCarouselModel);
            jCarouselModel.GeneralSettings = this._jCarouselGeneralSettings.ToModel();
            // Sets DataSourceTypeClass, which the breakpoint lookup then compares against, so the
            // two steps must stay in this order.
            this.PrepareJCarouselDataSourceClass(jCarouselModel);
            await this.PrepareJCarouselResponsiveBreakpointsAsync(jCarouselModel);
            await this.PrepareJcarouselNavigationArrowsSelectorAsync(jCarouselModel);

            return jCarouselModel;
        }

        private void PrepareJCarouselDataSourceClass(JCarouselModel jCarouselModel)
        {
            // Manufacturer types are tested first, then category and vendor types. Any type found
            // in none of the three sets, including product and unknown types, gets "product-grid".
            if (JCarouselDataSourceTypes.CarouselManufacturerDataSourceTypes.Contains(this._jCarouselDataSource))
            {
                jCarouselModel.DataSourceTypeClass = "manufacturer-grid";
            }
            else if (JCarouselDataSourceTypes.CarouselCategoryDataSourceTypes.Contains(this._jCarouselDataSource))
            {
                jCarouselModel.DataSourceTypeClass = "category-grid";
            }
            else if (JCarouselDataSourceTypes.CarouselVendorDataSourceTypes.Contains(this._jCarouselDataSource))
            {
                jCarouselModel.DataSourceTypeClass = "vendor-grid";
            }
            else
            {
                jCarouselModel.DataSourceTypeClass = "product-grid";
            }
        }
        private void SetNumberOfItems(Carousel jCarousel)
        {
            // A limit of 0 is kept as is and negative limits are clamped to 0. The trim after the
            // data-source switch only applies when the value is above 0.
            if (jCarousel.JCarouselEntitySettings.NumberOfItems >= 0)
            {
                this._numberOfItems = jCarousel.JCarouselEntitySettings.NumberOfItems;
            }
            else
            {
                this._numberOfItems = 0;
            }
        }

        private async Task PrepareJCarouselSettingsModelAsync(Carousel jCarousel, JCarouselModel jCarouselModel)
        {
            // The mapped settings get a fresh HTML element id and a title localized for the
            // working language on every call. This step is not covered by the item cache.
            jCarouselModel.Settings = jCarousel.ToModel();
            jCarouselModel.Settings.CarouselHtmlElementId = GetCarouselHtmlElementId(jCarousel);
            jCarouselModel.Settings.Title = await this.LocalizationService.GetLocalizedAsync(jCarousel, x => x.Title);
            jCarouselModel.Theme = await ThemeHelper.GetPluginThemeAsync("ObneRia.Nop.Plugins.JCarousel");
        }

        /// <summary>
        /// Resolves the slider breakpoint string through a fallback chain. First it tries a key for
        /// the grid kind and theme, then the theme-wide key, then the plugin default. Blank or
        /// whitespace values count as missing. For a theme T with a category grid, the keys tried
        /// are ResponsiveBreakpointsCategorySlider-T, then ResponsiveBreakpointsForSlickSlider-T,
        /// then DefaultResponsiveBreakpointsForSlickSlider. A product grid skips the first step.
        /// </summary>
        private async Task PrepareJCarouselResponsiveBreakpointsAsync(JCarouselModel model)
        {
            var settingKeyForThemeResponsiveBreakpoints = $"JCarouselGeneralSettings.ResponsiveBreakpointsForSlickSlider-{model.Theme}";
            var settingKeyForCategoryResponsiveBreakpoints = $"JCarouselGeneralSettings.ResponsiveBreakpointsCategorySlider-{model.Theme}";
            var settingKeyForManufacturerResponsiveBreakpoints = $"JCarouselGeneralSettings.ResponsiveBreakpointsManufacturerSlider-{model.Theme}";
            var settingKeyForVendorResponsiveBreakpoints = $"JCarouselGeneralSettings.ResponsiveBreakpointsVendorSlider-{model.Theme}";

            var responsiveBreakpoints = string.Empty;

            if (model.DataSourceTypeClass == "category-grid")
            {
                // Each lookup asks for the current store's value. With loadSharedValueIfNotFound
                // set, a missing store value falls back to the value shared by all stores.
                responsiveBreakpoints = await _settingService.GetSettingByKeyAsync<string>(settingKeyForCategoryResponsiveBreakpoints, string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            }

            if (model.DataSourceTypeClass == "manufacturer-grid")
            {
                responsiveBreakpoints = await _settingService.GetSettingByKeyAsync<string>(settingKeyForManufacturerResponsiveBreakpoints, string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            }

            if (model.DataSourceTypeClass == "vendor-grid")
            {
                responsiveBreakpoints = await _settingService.GetSettingByKeyAsync<string>(settingKeyForVendorResponsiveBreakpoints, string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            }

            // Reached with an empty value for product grids, or when the kind-specific key had no
            // usable value.
            if (string.IsNullOrWhiteSpace(responsiveBreakpoints))
            {
                responsiveBreakpoints = await _settingService.GetSettingByKeyAsync<string>(settingKeyForThemeResponsiveBreakpoints, string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            }

            if (string.IsNullOrWhiteSpace(responsiveBreakpoints))
            {
                responsiveBreakpoints = await _settingService.GetSettingByKeyAsync<string>("JCarouselGeneralSettings.DefaultResponsiveBreakpointsForSlickSlider", string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            }

            model.ResponsiveBreakpoints = responsiveBreakpoints;
        }

        /// <summary>
        /// Both the theme-specific and the default arrows container are read. The theme value wins
        /// unless it is blank or whitespace, in which case the default is used.
        /// </summary>
        private async Task PrepareJcarouselNavigationArrowsSelectorAsync(JCarouselModel model)
        {
            var settingKeyForThemeNavigationArrows = $"JCarouselGeneralSettings.ArrowsContainer-{model.Theme}";

            var currentThemeArrowsContainer = await _settingService.GetSettingByKeyAsync<string>(settingKeyForThemeNavigationArrows, string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);
            var defaultJCarouselArrowsContainer = await _settingService.GetSettingByKeyAsync<string>("JCarouselGeneralSettings.DefaultArrowsContainer", string.Empty, storeId: (await _storeContext.GetCurrentStoreAsync()).Id, loadSharedValueIfNotFound: true);

            model.NavigationArrowsSelector = currentThemeArrowsContainer;

            if (string.IsNullOrWhiteSpace(currentThemeArrowsContainer))
            {
                model.NavigationArrowsSelector = defaultJCarouselArrowsContainer;
            }
        }

        /// <summary>
        /// Builds an id such as "jcarousel-7-123" for carousel 7. The random suffix lies in 0 to
        /// 499, so the same carousel gets a new id on each render.
        /// </summary>
        private static string GetCarouselHtmlElementId(Carousel jCarouselSettings)
        {
            var randomNumber = new Random().Next(0, 500);
            return $"jcarousel-{jCarouselSettings.Id}-{randomNumber}";
        }

        /// <summary>
        /// Fills jCarouselModel.Items for one carousel from the route context and the carousel's
        /// data source type. Every type except recently viewed products goes through the item
        /// cache.
        /// </summary>
        private async Task PrepareJCarouselProductsModelAsync(Carousel jCarousel, JCarouselModel jCarouselModel)
        {
            var currentProductId = 0;
            // Route values are searched case-insensitively. The indexer below also ignores case,
            // because RouteValueDictionary compares keys that way. A route value that isn't
            // numeric makes Convert.ToInt32 throw.
            if (this.RouteData.Values.Keys.Any(x => x.Equals("productid", StringComparison.OrdinalIgnoreCase)))
            {
                currentProductId = Convert.ToInt32(this.RouteData.Values["productId"].ToString());
            }

            var currentCategoryId = 0;
            if (this.RouteData.Values.Keys.Any(x => x.Equals("categoryid", StringComparison.OrdinalIgnoreCase)))
            {
                currentCategoryId = Convert.ToInt32(this.RouteData.Values["categoryId"].ToString());
            }

            var currentManufacturerId = 0;
            if (this.RouteData.Values.Keys.Any(x => x.Equals("manufacturerid", StringComparison.OrdinalIgnoreCase)))
            {
                currentManufacturerId = Convert.ToInt32(this.RouteData.Values["manufacturerId"].ToString());
            }

            var currentCustomer = await this._workContext.GetCurrentCustomerAsync();
            var customerRolesIds = await this.CustomerService.GetCustomerRoleIdsAsync(currentCustomer);

            // The cart is loaded only for the cross-sell type, so that only that type's cache key
            // varies with cart contents. Every other type passes an empty list, so the cart does
            // not split its cache entries.
            var customerShoppingCartItems = string.Equals(jCarousel.DataSourceType, "CrossSellProducts", StringComparison.InvariantCultureIgnoreCase)
                ? await _shoppingCartService.GetShoppingCartAsync(currentCustomer, ShoppingCartType.ShoppingCart)
                : new List<ShoppingCartItem>();

            var currentCurrencyId = (await this._workContext.GetWorkingCurrencyAsync()).Id;
            var workingLanguageId = (await this._workContext.GetWorkingLanguageAsync()).Id;
            var currentStoreId = (await this._storeContext.GetCurrentStoreAsync()).Id;
            var usingSecuredUrl = this._webHelper.IsCurrentConnectionSecured();

            // Recently viewed products depend on the individual visitor and are not part of the
            // key below. This type is therefore built fresh on every call and never cached.
            if (jCarousel.DataSourceType == "RecentlyViewedProducts")
            {
                jCarouselModel.Items = await this.CreateJCarouselProductModelAsync(( await this.GetRecentlyViewedProductsAsync()), jCarousel);
                this._jCarouselDataSource = jCarousel.DataSourceType;
                return;
            }

            // Every input that changes which items appear or how they are priced and localized
            // goes into the key. Two requests that differ in any of them get separate cached item
            // lists.
            var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(
                            CacheKeys.CarouselModelCacheKey,
                            jCarousel.Id,
                            customerRolesIds,
                            customerShoppingCartItems,
                            currentCategoryId,
                            currentManufacturerId,
                            currentProductId,
                            currentCurrencyId,
                            workingLanguageId,
                            currentStoreId,
                            usingSecuredUrl,
                            await this._workContext.GetTaxDisplayTypeAsync());
            // The factory runs only on a cache miss. It reads _numberOfItems and
            // _jCarouselDataSource as they stand at that moment, which is why InitializeFields
            // must already have run.
            var simpleJCarouselModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
            {
                IList<JCarouselItemModel> jCarouselModelItems = new List<JCarouselItemModel>();
                switch (jCarousel.DataSourceType)
                {
                    // "None" means the items come only from manual mappings.
                    // CreateCustomDataSourceAsync also rewrites _jCarouselDataSource to the kind
                    // of item it found.
                    case "None":
                        {
                            jCarouselModelItems = await this.CreateCustomDataSourceAsync(jCarousel);
                            break;
                        }
                    case "HomePageFeaturedProducts":
                        {
                            var products = await this.GetFeaturedProductsAsync();
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "RelatedProducts":
                        {
                            // Product-based types need a product id from the route. Off a product
                            // page they break out with the empty list, and the carousel renders no
                            // items. The same guard is repeated for the category and manufacturer
                            // cases below.
                            if (currentProductId == 0)
                            {
                                break;
                            }
                            var products = await this.GetRelatedProductsAsync(currentProductId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "AlsoPurchasedProducts":
                        {
                            if (currentProductId == 0)
                            {
                                break;
                            }
                            var products = await this.GetProductsAlsoPurchasedAsync(currentProductId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "CategoryFeaturedProducts":
                        {
                            if (currentCategoryId == 0)
                            {
                                break;
                            }
                            var products = await this.GetCatgegoryFeaturedProductsAsync(currentCategoryId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "RecentlyAddedProducts":
                        {
                            var products = await this.GetRecentlyAddedProductsAsync();
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "MarkedAsNewProducts":
                        {
                            var products = await this.GetMarkedAsNewProductsAsync();
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "BestSellersProducts":
                        {
                            var products = await this.GetBestSellersProductsAsync((int)OrderByEnum.OrderByTotalAmount);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "BestSellersProductsByQuantity":
                        {
                            var products = await this.GetBestSellersProductsAsync((int)OrderByEnum.OrderByQuantity);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "ManufacturerFeaturedProducts":
                        {
                            if (currentManufacturerId == 0)
                            {
                                break;
                            }
                            var products = await this.GetManufacturerFeaturedProductsAsync(currentManufacturerId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "ProductsFromTheSameCategory":
                        {
                            if (currentProductId == 0)
                            {
                                break;
                            }
                            var products = await this.GetProductsFromTheSameCategoryAsync(currentProductId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "ProductsFromTheSameManufacturer":
                        {
                            if (currentProductId == 0)
                            {
                                break;
                            }
                            var products = await this.GetProductsFromTheSameManufacturerAsync(currentProductId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "SiblingCategories":
                        {
                            // No route guard is needed here: GetSiblingCategoriesAsync returns an
                            // empty list itself when both ids are 0.
                            jCarouselModelItems = await this.GetSiblingCategoriesAsync(jCarousel.Id, currentProductId, currentCategoryId);
                            break;
                        }
                    case "HomePageCategories":
                        {
                            jCarouselModelItems = await this.GetHomePageCategoriesAsync(jCarousel.Id);
                            break;
                        }
                    case "SubCategories":
                        {
                            if (currentCategoryId == 0)
                            {
                                break;
                            }
                            jCarouselModelItems = await this.GetSubCategoriesAsync(currentCategoryId, jCarousel.Id);
                            break;
                        }
                    case "Manufacturers":
                        {
                            var manufacturerModels = await this.GetManufacturersAsync(jCarousel.Id);
                            jCarouselModelItems = this.CreateJCarouselItemModelForManufacturers(manufacturerModels);
                            break;
                        }
                    case "Vendors":
                        {
                            var vendorModels = await this.GetVendorsAsync();
                            jCarouselModelItems = this.CreateJCarouselItemModelForVendors(vendorModels);
                            break;
                        }
                    case "ProductsFromTheSameVendor":
                        {
                            if (currentProductId == 0)
                            {
                                break;
                            }
                            var products = await this.GetProductsFromTheSameVendor(currentProductId);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    case "CrossSellProducts":
                        {
                            var products = await this.GetCrossSellProductsAsync(currentCustomer);
                            jCarouselModelItems = await this.CreateJCarouselProductModelAsync(products, jCarousel);
                            break;
                        }
                    // An unrecognised data source type leaves the list empty.
                    default:
                        {
                            break;
                        }
                }

                // The final cap on item count. Example: a limit of 4 with 6 merged items keeps the
                // first 4. With a limit of 0, every item the fetcher returned is kept.
                if (this._numberOfItems > 0)
                {
                    jCarouselModelItems = jCarouselModelItems.Take(this._numberOfItems).ToList();
                }
                return new JCarouselSimpleModel()
                {
                    Items = jCarouselModelItems,
                    DataSourceType = this._jCarouselDataSource
                };
            });
            jCarouselModel.Items = simpleJCarouselModel.Items;
            // Restores the possibly rewritten type. On a cache hit the factory did not run, so the
            // field would otherwise keep the carousel's raw type.
            this._jCarouselDataSource = simpleJCarouselModel.DataSourceType;
        }

        /// <summary>
        /// The mapped products are appended to the source products and duplicates are removed by
        /// id. A ProductImageSize of 0 or less falls back to the store's product
        /// thumbnail size.
        /// </summary>
        private async Task<IList<JCarouselItemModel>> CreateJCarouselProductModelAsync(IEnumerable<Product> products, Carousel jCarousel)
        {
            var productCarouselItems = await this._itemsMappingService.GetProductsMappedToTheJCarouselAsync(jCarousel.Id);
            products = products.Concat(productCarouselItems).DistinctBy(p => p.Id);
            var imageSize = jCarousel.JCarouselEntitySettings.ProductImageSize > 0
                ? jCarousel.JCarouselEntitySettings.ProductImageSize
                : this._mediaSettings.ProductThumbPictureSize;
            // The product model factory prepares the overview models, including the price and
            // picture models, at the chosen thumbnail size.
            var productModels = await this._productModelFactory.PrepareProductOverviewModelsAsync(products, true, true, imageSize, false, false);
            return this.CreateJCarouselProductModel(productModels);
        }

        private IList<JCarouselItemModel> CreateJCarouselProductModel(IEnumerable<ProductOverviewModel> productModels)
        {
            return productModels.Select(product => new JCarouselItemModel()
            {
                ProductOverviewModel = product
            }).ToList();
        }

        private IList<JCarouselItemModel> CreateJCarouselItemModelForManufacturers(IEnumerable<ManufacturerModel> manufacturerModels)
        {
            return manufacturerModels.Select(manufacturer => new JCarouselItemModel()
            {
                ManufacturerModel = manufacturer
            }).ToList();
        }

        private IList<JCarouselItemModel> CreateJCarouselItemModelForVendors(IEnumerable<VendorModel> vendorModels)
        {
            return vendorModels.Select(vendor => new JCarouselItemModel()
            {
                VendorModel = vendor
            }).ToList();
        }

        /// <summary>
        /// Homepage products are kept only if the ACL check passes and then the store mapping check
        /// passes. Take applies after filtering, so the limit counts only visible products.
        /// </summary>
        private async Task<IEnumerable<Product>> GetFeaturedProductsAsync()
        {
            return await (await this._productService.GetAllProductsDisplayedOnHomepageAsync()).WhereAwait(async p =>
            {
                var productIsAvailable = await this._aclService.AuthorizeAsync(p);
                if (productIsAvailable)
                {
                    productIsAvailable = await this._storeMappingService.AuthorizeAsync(p);
                }

                return productIsAvailable;
            }).Take(this._numberOfItems).ToListAsync();
        }

        private async Task<IEnumerable<Product>> GetRelatedProductsAsync(int productId)
        {
            var products = new List<Product>();

            // Related products are looked up with this product on the first side of each relation.
            // The ids on the second side are then loaded.
            var productsRelated = await this._productService.GetRelatedProductsByProductId1Async(productId, false);
            var productsRelatedIds = productsRelated.Select(x => x.ProductId2);

            var productsForCarousel = await this._productService.GetProductsByIdsAsync(productsRelatedIds.ToArray());

            // Each related product is kept only when both the ACL check and the store mapping
            // check pass. The store check runs only after ACL has allowed the product.
            foreach (var product in productsForCarousel)
            {
                var productIsAvailable = await this._aclService.AuthorizeAsync(product);
                if (productIsAvailable)
                {
                    productIsAvailable = await this._storeMappingService.AuthorizeAsync(product);
                }

                if (productIsAvailable)
                {
                    products.Add(product);
                }
            }
            return products;
        }

        private async Task<IEnumerable<Product>> GetProductsAlsoPurchasedAsync(int productId)
        {
            // The order report already limits the id list to _numberOfItems for the current store.
            // Products are then loaded and filtered by ACL and store mapping.
            var availableProductsPurchasedIds = await this._orderReportService.GetAlsoPurchasedProductsIdsAsync((await this._storeContext.GetCurrentStoreAsync()).Id, productId, this._numberOfItems);
            return await (await this._productService.GetProductsByIdsAsync(availableProductsPurchasedIds)).WhereAwait(async p =>
            {
                var productIsAvailable = await this._aclService.AuthorizeAsync(p);
                if (productIsAvailable)
                {
                    productIsAvailable = await this._storeMappingService.AuthorizeAsync(p);
                }

                return productIsAvailable;
            }).ToListAsync();
        }

        private async Task<IEnumerable<Product>> GetRecentlyViewedProductsAsync()
        {
            // The recently viewed service is asked for _numberOfItems products before filtering.
            // Store mapping and ACL checks can then leave fewer.
            return await (await this._recentlyViewedProductsService.GetRecentlyViewedProductsAsync(this._numberOfItems))
                .WhereAwait(async p => await this._storeMappingService.AuthorizeAsync(p)).WhereAwait(async p => await this._aclService.AuthorizeAsync(p)).ToListAsync();
        }

        private async Task<IEnumerable<Product>> GetRecentlyAddedProductsAsync()
        {
            // Takes the first page of _numberOfItems individually visible products in the current
            // store, sorted by creation date.
            return await this._productService.SearchProductsAsync(0, this._numberOfItems, storeId: (await this._storeContext.GetCurrentStoreAsync()).Id, visibleIndividuallyOnly: true, orderBy: ProductSortingEnum.CreatedOn);
        }

        private async Task<IEnumerable<Product>> GetMarkedAsNewProductsAsync()
        {
            // No limit is passed here. The trim after the data-source switch caps the count when
            // the limit is above 0, and the category and manufacturer featured fetchers below rely
            // on it too.
            return await this._productService.GetProductsMarkedAsNewAsync((await this._storeContext.GetCurrentStoreAsync()).Id);
        }

        private async Task<IEnumerable<Product>> GetCatgegoryFeaturedProductsAsync(int categoryId)
        {
            return await this._productService.GetCategoryFeaturedProductsAsync(categoryId, (await this._storeContext.GetCurrentStoreAsync()).Id);
        }

        private async Task<IEnumerable<Product>> GetProductsFromTheSameCategoryAsync(int productId)
        {
            // Collects the product's category ids. Only the first one is used for the search
            // below.
            var currentProductCategories = (await this._categoryService.GetProductCategoriesByProductIdAsync(productId)).Select(productCategory => productCategory.CategoryId).ToList();
            var products = new List<Product>();
            if (currentProductCategories.Count > 0)
            {
                // Asks for one more product than the limit, because the current product may be in
                // the results and is removed next.
                var productsFromSameCategory = await (await this._productService.SearchProductsAsync(pageSize: this._numberOfItems + 1, categoryIds: new List<int>
                    {
                        currentProductCategories[0]
                    }, storeId: (await this._storeContext.GetCurrentStoreAsync()).Id, languageId: (await this._workContext.GetWorkingLanguageAsync()).Id))
                    .WhereAwait(async c => await this._storeMappingService.AuthorizeAsync(c)).ToListAsync();
                // Example with a limit of 4: 5 products come back. If the current product is among
                // them, removing it leaves 4. Otherwise the count is still 5 and the last one is
                // dropped below.
                productsFromSameCategory.RemoveAll(p => p.Id == productId);

                if (productsFromSameCategory.Count > this._numberOfItems)
                {
                    productsFromSameCategory.RemoveAt(productsFromSameCategory.Count - 1);
                }
                return productsFromSameCategory;
            }

            // Reached only when the product has no categories. The list is still empty here, so
            // the method returns an empty list.
            products.Remove(await this._productService.GetProductByIdAsync(productId));
            products = await products.WhereAwait(async p => await this._aclService.AuthorizeAsync(p)).ToListAsync();
            return products;
        }

        private async Task<IEnumerable<Product>> GetProductsFromTheSameManufacturerAsync(int productId)
        {
            var productManufacturers = (await this._manufacturerService.GetProductManufacturersByProductIdAsync(productId)).Select(x => x.ManufacturerId).ToList();
            var products = new List<Product>();

            if (productManufacturers.Count > 0)
            {
                // Every manufacturer of the product is searched, each asking for limit plus one
                // products with the current product removed.
                foreach (var currentManufacturerId in productManufacturers)
                {
                    var productsFromSameManufacturer = await (await this._productService.SearchProductsAsync(pageSize: this._numberOfItems + 1,
                        manufacturerIds: new List<int> { currentManufacturerId },
                        storeId: (await this._storeContext.GetCurrentStoreAsync()).Id,
                        visibleIndividuallyOnly: true,
                        languageId: (await this._workContext.GetWorkingLanguageAsync()).Id)).WhereAwait(async c => await this._storeMappingService.AuthorizeAsync(c)).ToListAsync();
                    productsFromSameManufacturer.RemoveAll(p => p.Id == productId);
                    products.AddRange(productsFromSameManufacturer);
                }
            }

            // Distinct drops repeated entries collected across manufacturers. Then the list is cut
            // to the limit. Example: a limit of 3 with two manufacturers yielding 3 products each
            // gives 6, trimmed to the first 3.
            products = products.Distinct().ToList();
            if (products.Count > this._numberOfItems)
            {
                products = products.Take(this._numberOfItems).ToList();
            }

            return products;
        }

        private async Task<IEnumerable<Product>> GetBestSellersProductsAsync(int orderBy)
        {
            // The report returns at most _numberOfItems rows for the current store, ordered by the
            // value the caller chose. The int is cast back to OrderByEnum.
            var bestSellersReport = await this._orderReportService.BestSellersReportAsync(storeId: (await this._storeContext.GetCurrentStoreAsync()).Id,
                pageSize: this._numberOfItems, orderBy: (OrderByEnum)orderBy);

            // Products from the report are loaded by id. Those not visible individually are
            // dropped, then each is kept only if ACL and then store mapping allow it.
            return await
                (await this._productService.GetProductsByIdsAsync(bestSellersReport.Select(x => x.ProductId).ToArray()))
                .Where(x => x.VisibleIndividually).WhereAwait(async p =>
                {
                    var productIsAvailable = await this._aclService.AuthorizeAsync(p);
                    if (productIsAvailable)
                    {
                        productIsAvailable = await this._storeMappingService.AuthorizeAsync(p);
                    }

                    return productIsAvailable;
                }).ToListAsync();
        }

        private async Task<IEnumerable<Product>> GetManufacturerFeaturedProductsAsync(int manufacturerId)
        {
            return await this._productService.GetManufacturerFeaturedProductsAsync(manufacturerId, (await this._storeContext.GetCurrentStoreAsync()).Id);
        }

        private async Task<IEnumerable<Product>> GetCrossSellProductsAsync(Customer currentCustomer)
        {
            // The cart is read again here rather than reusing the list from the cache-key step.
            // Cross-sells for it are capped at _numberOfItems.
            var cart = await this._shoppingCartService.GetShoppingCartAsync(currentCustomer, shoppingCartType: ShoppingCartType.ShoppingCart);
            return await this._productService.GetCrossSellProductsByShoppingCartAsync(cart, this._numberOfItems);
        }

        private async Task<IEnumerable<ManufacturerModel>> GetManufacturersAsync(int jCarouselId)
        {
            // The first page of _numberOfItems store manufacturers comes first, and the mapped
            // ones are appended after it. PrepareManufacturerModelAsync stops at the limit, so
            // mapped manufacturers show only if room remains. Example: a limit of 5 with 5 catalog
            // hits and 2 mapped shows only the 5 catalog ones.
            var manufacturersFromCatalog = await this._manufacturerService.GetAllManufacturersAsync(pageSize: this._numberOfItems, storeId: (await this._storeContext.GetCurrentStoreAsync()).Id);
            var manufacturers = manufacturersFromCatalog.ToList();
            var manufacturersForCarousel = await this._itemsMappingService.GetManufacturersMappedToTheJCarouselAsync(jCarouselId);
            manufacturers.AddRange(manufacturersForCarousel);
            return await this.PrepareManufacturerModelAsync(manufacturers.Distinct().ToList());
        }

        private async Task<IEnumerable<VendorModel>> GetVendorsAsync()
        {
            // Takes the first page of _numberOfItems vendors. Manually mapped vendors are not
            // merged on this path.
            var vendorsFromCatalog = await this._vendorService.GetAllVendorsAsync(pageSize: this._numberOfItems);
            var vendors = vendorsFromCatalog.ToList();
            return await this.PrepareVendorModelAsync(vendors.Distinct().ToList());
        }

        private async Task<IEnumerable<Product>> GetProductsFromTheSameVendor(int productId)
        {
            var currentProduct = await this._productService.GetProductByIdAsync(productId);
            var currentVendor = await this._vendorService.GetVendorByIdAsync(currentProduct.VendorId);
            var products = new List<Product>();
            // With a vendor found, the search asks for limit plus one products from that vendor in
            // the current store. The current product is removed and, if the count still exceeds
            // the limit, the last one is dropped.
            if (currentVendor != null)
            {
                var productsFromSameVendor = await (await this._productService.SearchProductsAsync(pageSize: this._numberOfItems + 1, storeId: (await this._storeContext.GetCurrentStoreAsync()).Id, vendorId: currentProduct.VendorId, languageId: (await this._workContext.GetWorkingLanguageAsync()).Id)).WhereAwait(async c => await this._storeMappingService.AuthorizeAsync(c)).ToListAsync();
                productsFromSameVendor.RemoveAll(p => p.Id == productId);
                if (productsFromSameVendor.Count > this._numberOfItems)
                {
                    productsFromSameVendor.RemoveAt(productsFromSameVendor.Count - 1);
                }
                return productsFromSameVendor;
            }

            // Reached when no vendor is found. The list is still empty, so an empty list is
            // returned.
            products.Remove(await this._productService.GetProductByIdAsync(productId));
            products = await products.WhereAwait(async p => await this._aclService.AuthorizeAsync(p)).ToListAsync();
            return products;
        }

        /// <summary>
        /// Returns the categories that share a parent with the current category. When only a
        /// product id is known, the product's first category is used. Mapped categories are
        /// appended, and each entry gets a localized name, search engine name and a cached picture
        /// model.
        /// </summary>
        private async Task<IList<JCarouselItemModel>> GetSiblingCategoriesAsync(int jCarouselId, int productId = 0, int categoryId = 0)
        {
            if (productId == 0 && categoryId == 0)
            {
                return new List<JCarouselItemModel>();
            }

            if (categoryId == 0)
            {
                var productCategory = (await this._categoryService.GetProductCategoriesByProductIdAsync(productId)).FirstOrDefault();
                if (productCategory == null)
                {
                    return new List<JCarouselItemModel>();
                }
                categoryId = productCategory.CategoryId;
            }

            var currentCategory = await this._categoryService.GetCategoryByIdAsync(categoryId);
            // Siblings are the children of the current category's parent, minus the current
            // category, filtered by store mapping. Mapped categories are appended after this
            // filter and do not go through it.
            var categories = await (await this._categoryService.GetAllCategoriesByParentCategoryIdAsync(currentCategory.ParentCategoryId))
                .WhereAwait(async x => x.Id != categoryId && await this._storeMappingService.AuthorizeAsync(x)).ToListAsync();
            var categoriesFromJCarousel = await this._itemsMappingService.GetCategoriesMappedToTheJCarouselAsync(jCarouselId);
            categories = categories.Concat(categoriesFromJCarousel).Distinct().ToList();
            return await categories.SelectAwait(async x =>
            {
                var subCatName = await this.LocalizationService.GetLocalizedAsync(x, y => y.Name);
                var subCatModel = new JCarouselItemModel
                {
                    CategoryModel = new SubCategoryModel
                    {
                        Id = x.Id,
                        Name = subCatName,
                        SeName = await this.UrlRecordService.GetSeNameAsync(x)
                    }
                };
                var pictureSize = this._mediaSettings.CategoryThumbPictureSize;
                // The picture model is cached per category, thumbnail size, language, connection
                // security and store. The same category picture is reused across carousels and
                // requests with matching values.
                var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(NopModelCacheDefaults.CategoryPictureModelKey,
                    x.Id, pictureSize, true, (await this._workContext.GetWorkingLanguageAsync()).Id, this._webHelper.IsCurrentConnectionSecured(),
                    (await this._storeContext.GetCurrentStoreAsync()).Id);
                subCatModel.CategoryModel.PictureModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
                    new PictureModel
                    {
                        FullSizeImageUrl = await this._pictureService.GetPictureUrlAsync(x.PictureId),
                        ImageUrl = await this._pictureService.GetPictureUrlAsync(x.PictureId, pictureSize),
                        Title = string.Format(await _localizationService.GetResourceAsync("Media.Category.ImageLinkTitleFormat"), subCatName),
                        AlternateText = string.Format(await _localizationService.GetResourceAsync("Media.Category.ImageAlternateTextFormat"), subCatName)
                    });
                return subCatModel;
            }).ToListAsync();
        }

        private async Task<IList<JCarouselItemModel>> GetHomePageCategoriesAsync(int jCarouselId)
        {
            // Homepage categories are filtered by store mapping, and mapped categories are
            // appended after that filter. The ACL check then applies to the combined list,
            // including the mapped ones.
            var allCategories = await
                (await this._categoryService.GetAllCategoriesDisplayedOnHomepageAsync()).WhereAwait(async c =>
                    await this._storeMappingService.AuthorizeAsync(c)).ToListAsync();
            var categoriesForJCarousel = await this._itemsMappingService.GetCategoriesMappedToTheJCarouselAsync(jCarouselId);
            allCategories.AddRange(categoriesForJCarousel);
            var homePageCategories = await allCategories.Select(c => c).Distinct().WhereAwait(async c => await this._aclService.AuthorizeAsync(c)).SelectAwait(async x =>
            {
                var catModel = await x.ToModelAsync();
                var homePageCategory = new JCarouselItemModel();
                homePageCategory.CategoryModel.Id = catModel.Id;
                homePageCategory.CategoryModel.Name = catModel.Name;
                homePageCategory.CategoryModel.SeName = catModel.SeName;
                homePageCategory.CategoryModel.Description = catModel.Description;
                homePageCategory.CategoryModel.PictureModel = catModel.PictureModel;

                // The picture is rebuilt at the category thumbnail size through the same cache key
                // used by the sibling-category path, so both paths share cached picture models.
                var pictureSize = this._mediaSettings.CategoryThumbPictureSize;
                var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(NopModelCacheDefaults.CategoryPictureModelKey,
                    x.Id, pictureSize, true, (await this._workContext.GetWorkingLanguageAsync()).Id, this._webHelper.IsCurrentConnectionSecured(),
                    (await this._storeContext.GetCurrentStoreAsync()).Id);
                homePageCategory.CategoryModel.PictureModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
                    new PictureModel
                    {
                        FullSizeImageUrl = await this._pictureService.GetPictureUrlAsync(x.PictureId),
                        ImageUrl = await this._pictureService.GetPictureUrlAsync(x.PictureId, pictureSize),
                        Title = string.Format(await this._localizationService.GetResourceAsync("Media.Category.ImageLinkTitleFormat"), catModel.Name),
                        AlternateText = string.Format(await this._localizationService.GetResourceAsync("Media.Category.ImageAlternateTextFormat"), catModel.Name)
                    });
                return homePageCategory;
            }).ToListAsync();
            return homePageCategories;
        }

        private async Task<IList<JCarouselItemModel>> GetSubCategoriesAsync(int currentCategoryId, int jCarouselId)
        {
            // Children of the current category are filtered by store mapping, then mapped
            // categories are appended. Distinct removes repeats before the item models are built.
            var subCategoriesFromCatalog = (await this._categoryService.GetAllCategoriesByParentCategoryIdAsync(currentCategoryId)).WhereAwait(async c => await this._storeMappingService.AuthorizeAsync(c));
            var subCategories = await subCategoriesFromCatalog.ToListAsync();
            var subCategoriesForCarousel = await this._itemsMappingService.GetCategoriesMappedToTheJCarouselAsync(jCarouselId);
            subCategories.AddRange(subCategoriesForCarousel);
            subCategories = subCategories.Distinct().ToList();
            return await this.PrepareJCarouselItemModelForCategoriesAsync(subCategories);
        }

        /// <summary>
        /// Picks the first kind of manual mapping that has any entries, in this order: products,
        /// categories, manufacturers, vendors. Only that kind is shown. Each branch replaces
        /// _jCarouselDataSource with a matching type, so the grid class and breakpoint lookups
        /// follow the items actually returned. With no mappings at all, the list is empty and the
        /// type stays "None".
        /// </summary>
        private async Task<IList<JCarouselItemModel>> CreateCustomDataSourceAsync(Carousel jCarousel)
        {
            var productsMappedToTheCarousel = await this._itemsMappingService.GetProductsMappedToTheJCarouselAsync(jCarousel.Id);
            if (productsMappedToTheCarousel.Count > 0)
            {
                this._jCarouselDataSource = "HomePageFeaturedProducts";
                // The mapped products are passed as the source list, and
                // CreateJCarouselProductModelAsync appends the same mappings again. DistinctBy on
                // id leaves each product once.
                return await this.CreateJCarouselProductModelAsync(productsMappedToTheCarousel, jCarousel);
            }

            var categoriesMappedToTheCarousel = await this._itemsMappingService.GetCategoriesMappedToTheJCarouselAsync(jCarousel.Id);
            if (categoriesMappedToTheCarousel.Count > 0)
            {
                this._jCarouselDataSource = "HomePageCategories";
                return await this.PrepareJCarouselItemModelForCategoriesAsync(categoriesMappedToTheCarousel);
            }

            var manufacturersMappedToTheCarousel = await this._itemsMappingService.GetManufacturersMappedToTheJCarouselAsync(jCarousel.Id);
            if (manufacturersMappedToTheCarousel.Count > 0)
            {
                this._jCarouselDataSource = "Manufacturers";
                var manufacturerModels = await this.PrepareManufacturerModelAsync(manufacturersMappedToTheCarousel);
                return this.CreateJCarouselItemModelForManufacturers(manufacturerModels);
            }

            var vendorsModelsMappedToTheCarousel = await this._itemsMappingService.GetVendorsMappedToTheJCarouselAsync(jCarousel.Id);
            if (vendorsModelsMappedToTheCarousel.Count > 0)
            {
                this._jCarouselDataSource = "Vendors";
                var vendorModels = await this.PrepareVendorModelAsync(vendorsModelsMappedToTheCarousel);
                return this.CreateJCarouselItemModelForVendors(vendorModels);
            }

            return new List<JCarouselItemModel>();
        }

        /// <summary>
        /// Builds a category item for each category without a count limit, relying on the trim
        /// after the data-source switch. Picture models here are built directly, without the
        /// picture cache.
        /// </summary>
        private async Task<IList<JCarouselItemModel>> PrepareJCarouselItemModelForCategoriesAsync(IEnumerable<global::Nop.Core.Domain.Catalog.Category> categories)
        {
            List<JCarouselItemModel> jCarouselItemModelWithSubCategories = new List<JCarouselItemModel>();
            foreach (var subCategory in categories)
            {
                var jCarouselItemModel = new JCarouselItemModel()
                {
                    CategoryModel = new SubCategoryModel
                    {
                        Id = subCategory.Id,
                        Name = await this.LocalizationService.GetLocalizedAsync(subCategory, x => x.Name),
                        SeName = await this.UrlRecordService.GetSeNameAsync(subCategory)
                    }
                };
                var pictureSize = this._mediaSettings.CategoryThumbPictureSize;
                jCarouselItemModel.CategoryModel.PictureModel = new PictureModel
                {
                    FullSizeImageUrl = await _pictureService.GetPictureUrlAsync(subCategory.PictureId),
                    ImageUrl = await _pictureService.GetPictureUrlAsync(subCategory.PictureId, pictureSize),
                    Title = string.Format(await _localizationService.GetResourceAsync("Media.Category.ImageLinkTitleFormat"), jCarouselItemModel.CategoryModel.Name),
                    AlternateText = string.Format(await _localizationService.GetResourceAsync("Media.Category.ImageAlternateTextFormat"),
                        jCarouselItemModel.CategoryModel.Name)
                };
                jCarouselItemModelWithSubCategories.Add(jCarouselItemModel);
            }
            return jCarouselItemModelWithSubCategories;
        }

        /// <summary>
        /// Converts manufacturers in list order and stops once _numberOfItems models are built.
        /// With a limit of 0, the check matches on the first pass and nothing is returned.
        /// </summary>
        private async Task<IEnumerable<ManufacturerModel>> PrepareManufacturerModelAsync(IList<Manufacturer> manufacturers)
        {
            var model = new List<ManufacturerModel>();
            for (var i = 0; i < manufacturers.Count; i++)
            {
                if (i == this._numberOfItems)
                {
                    break;
                }

                var modelMan = await manufacturers[i].ToModel();
                var pictureSize = this._mediaSettings.ManufacturerThumbPictureSize;
                var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(NopModelCacheDefaults.ManufacturerPictureModelKey,
                    manufacturers[i].Id, pictureSize, true, (await this._workContext.GetWorkingLanguageAsync()).Id,
                    this._webHelper.IsCurrentConnectionSecured(), (await this._storeContext.GetCurrentStoreAsync()).Id);
                // The cache factory is awaited within the same loop pass, so the captured index
                // still points at this manufacturer when the picture URLs are built.
                modelMan.PictureModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
                    new PictureModel
                    {
                        FullSizeImageUrl = await this._pictureService.GetPictureUrlAsync(manufacturers[i].PictureId),
                        ImageUrl = await this._pictureService.GetPictureUrlAsync(manufacturers[i].PictureId, pictureSize),
                        Title = string.Format(await _localizationService.GetResourceAsync("Media.Manufacturer.ImageLinkTitleFormat"), modelMan.Name),
                        AlternateText = string.Format(await _localizationService.GetResourceAsync("Media.Manufacturer.ImageAlternateTextFormat"), modelMan.Name)
                    });
                model.Add(modelMan);
            }

            return model;
        }

        /// <summary>
        /// Converts vendors in list order, stopping at _numberOfItems just as the manufacturer path
        /// does. Names and meta fields are localized for the working language.
        /// </summary>
        private async Task<IEnumerable<VendorModel>> PrepareVendorModelAsync(IList<Vendor> vendors)
        {
            var model = new List<VendorModel>();
            for (var i = 0; i < vendors.Count; i++)
            {
                if (i == this._numberOfItems)
                {
                    break;
                }

                var vendor = vendors[i];
                var modelVen = new VendorModel
                {
                    Id = vendor.Id,
                    Name = await this.LocalizationService.GetLocalizedAsync(vendor, x => x.Name),
                    Description = await this.LocalizationService.GetLocalizedAsync(vendor, x => x.Description),
                    MetaKeywords = await this.LocalizationService.GetLocalizedAsync(vendor, x => x.MetaKeywords),
                    MetaDescription = await this.LocalizationService.GetLocalizedAsync(vendor, x => x.MetaDescription),
                    MetaTitle = await this.LocalizationService.GetLocalizedAsync(vendor, x => x.MetaTitle),
                    SeName = await UrlRecordService.GetSeNameAsync(vendor),
                    AllowCustomersToContactVendors = this._vendorSettings.AllowCustomersToContactVendors
                };
                var pictureSize = this._mediaSettings.VendorThumbPictureSize;
                var cacheKey = this.StaticCacheManager.PrepareKeyForDefaultCache(NopModelCacheDefaults.VendorPictureModelKey,
                    vendors[i].Id, pictureSize, true, (await this._workContext.GetWorkingLanguageAsync()).Id, this._webHelper.IsCurrentConnectionSecured(),
                    (await this._storeContext.GetCurrentStoreAsync()).Id);
                // The picture model is cached per vendor, thumbnail size, language, connection
                // security and store. Because the factory is awaited inside this pass, vendors[i]
                // still refers to the current vendor.
                modelVen.PictureModel = await this._staticCacheManager.GetAsync(cacheKey, async () =>
                {
                    return new PictureModel
                    {
                        FullSizeImageUrl = await this._pictureService.GetPictureUrlAsync(vendors[i].PictureId),
                        ImageUrl = await this._pictureService.GetPictureUrlAsync(vendors[i].PictureId, pictureSize),
                        Title = string.Format(await this._localizationService.GetResourceAsync("Media.Vendor.ImageLinkTitleFormat"), modelVen.Name),
                        AlternateText = string.Format(await this._localizationService.GetResourceAsync("Media.Vendor.ImageAlternateTextFormat"), modelVen.Name)
                    };
                });
                model.Add(modelVen);
            }

            return model;
        }
    }
}
