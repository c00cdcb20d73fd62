/*
 * Serves theme widget zones and counts catalog products for derived theme components. InvokeAsync
 * picks the response by zone name. The theme's head zone gets a per-store custom CSS file, which
 * is written first if it is missing. Any zone containing "theme_logo" gets the logo picture URL,
 * which is cached unless the settings say otherwise. Services are resolved lazily from the engine
 * container through the properties below, so only the services a call actually reads are resolved.
 * The protected helpers build a category model and count products for a category, manufacturer or
 * vendor in the current store, caching manufacturer and vendor counts per role set and store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Media;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Tax;
using Nop.Web.Factories;
using Nop.Web.Framework.Themes;
using Nop.Web.Models.Catalog;
using Category = Nop.Core.Domain.Catalog.Category;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Media;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Framework.Helpers;
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Services.Catalog;

namespace ObneRia.Nop.Framework.Components
{
    public abstract class BasenorveRiaThemeComponent : BasenorveRiaComponent
    {
        #region Cache keys

        /// <summary>
        /// Formatted with the customer's comma-joined role ids, the store id and the manufacturer
        /// id, so customers with the same roles in the same store share one cached count.
        /// </summary>
        protected static CacheKey ManufacturerProductsCountCacheKey => 
            new("obneria.nop.pres.manufacturer.numberofproducts-{0}-{1}-{2}");

        /// <summary>
        /// Same three placeholders as the manufacturer key, with the vendor id in the last place.
        /// </summary>
        protected static CacheKey VendorProductsCountCacheKey => 
            new("obneria.nop.pres.vendor.numberofproducts-{0}-{1}-{2}");
        /// <summary>
        /// For a plugin system name ending in "Alpha" this yields "nop.pres.Alphatheme.", which the
        /// logo cache key then extends with "-{0}-{1}".
        /// </summary>
        private string ThemeCacheKey => "nop.pres." + ThemeName + "theme.";

        #endregion

        #region Widget zones

        /// <summary>
        /// Uses the lower-cased theme name, e.g. "head_html_tag_after_css_files_alpha" for theme
        /// "Alpha"; InvokeAsync compares against it ignoring case.
        /// </summary>
        private string ThemeHeadWidgetZone => "head_html_tag_after_css_files_" + ThemeName.ToLower();

        #endregion

        #region Views

        private string ViewThemeLogo => "ThemeLogo";

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields stay null until the matching property below first resolves the service.
        /// </summary>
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
        private INopFileProvider _nopFileProvider;
        private MediaSettings _mediaSettings;
        private CatalogSettings _catalogSettings;
        private CommonSettings _commonSettings;
        private AppSettings _appSettings;
        /// <summary>
        /// Last dot-separated segment of the plugin system name, e.g. "Themes.Alpha" gives "Alpha";
        /// a name with no dot is used whole.
        /// </summary>
        private string ThemeName => _pluginSystemName.Split('.').Last();
        /// <summary>
        /// Each property resolves its service from EngineContext on first read and keeps it in its
        /// field, so later reads reuse that instance.
        /// </summary>
        private IWebHelper WebHelper => _webHelper ??= EngineContext.Current.Resolve<IWebHelper>();
        private IStoreContext StoreContext => _storeContext ??= EngineContext.Current.Resolve<IStoreContext>();
        private IWorkContext WorkContext => _workContext ??= EngineContext.Current.Resolve<IWorkContext>();
        private IPictureService PictureService => _pictureService ??= EngineContext.Current.Resolve<IPictureService>();
        private ICategoryServicenorveRia CategoryServicenorveRia => _categoryServicenorveRia ??= EngineContext.Current.Resolve<ICategoryServicenorveRia>();
        private IProductService ProductService => _productService ??= EngineContext.Current.Resolve<IProductService>();
        private IProductsCountServicenorveRia ProductsCountService => _productsCountService ??= EngineContext.Current.Resolve<IProductsCountServicenorveRia>();
        private IPriceCalculationService PriceCalculationService => _priceCalculationService ??= EngineContext.Current.Resolve<IPriceCalculationService>();
        private ITaxService TaxService => _taxService ??= EngineContext.Current.Resolve<ITaxService>();
        private ICurrencyService CurrencyService => _currencyService ??= EngineContext.Current.Resolve<ICurrencyService>();
        private IPermissionService PermissionService => _permissionService ??= EngineContext.Current.Resolve<IPermissionService>();
        private IProductAttributeService ProductAttributeService => _productAttributeService ??= EngineContext.Current.Resolve<IProductAttributeService>();
        private IPriceFormatter PriceFormatter => _priceFormatter ??= EngineContext.Current.Resolve<IPriceFormatter>();
        private ICustomCssHelper CustomCssHelper => _customCssHelper ??= EngineContext.Current.Resolve<ICustomCssHelper>();
        private ISettingService SettingService => _settingService ??= EngineContext.Current.Resolve<ISettingService>();
        private IThemeContext ThemeContext => _themeContext ??= EngineContext.Current.Resolve<IThemeContext>();
        private IShoppingCartService ShoppingCartService => _shoppingCartService ??= EngineContext.Current.Resolve<IShoppingCartService>();
        private ICategoryService CategoryService => _categoryService ??= EngineContext.Current.Resolve<ICategoryService>();
        private ICatalogModelFactory CatalogModelFactory => _catalogModelFactory ??= EngineContext.Current.Resolve<ICatalogModelFactory>();
        private INopFileProvider NopFileProvider => _nopFileProvider ??= EngineContext.Current.Resolve<INopFileProvider>();
        private MediaSettings MediaSettings => _mediaSettings ??= EngineContext.Current.Resolve<MediaSettings>();
        private CatalogSettings CatalogSettings => _catalogSettings ??= EngineContext.Current.Resolve<CatalogSettings>();
        private CommonSettings CommonSettings => _commonSettings ??= EngineContext.Current.Resolve<CommonSettings>();
        private AppSettings AppSettings => _appSettings ??= EngineContext.Current.Resolve<AppSettings>();

        #endregion

        #region Setup

        /// <summary>
        /// Copied from the settings in the constructor, so later changes to that settings object do
        /// not reach this component.
        /// </summary>
        private readonly string _pluginSystemName;
        private readonly int _logoImageId;
        private readonly bool _doNotCacheLogoImageUrl;

        /// <summary>
        /// Only the logo id and the cache flag are read from the settings; the settings object
        /// itself is not kept.
        /// </summary>
        protected BasenorveRiaThemeComponent(string pluginSystemName, 
            BasenorveRiaThemeSettings basenorveRiaThemeSettings)
        {
            _pluginSystemName = pluginSystemName;
            _logoImageId = basenorveRiaThemeSettings.LogoImageId;
            _doNotCacheLogoImageUrl = basenorveRiaThemeSettings.DoNotCacheLogoImageUrl;
        }

        /// <summary>
        /// Zone checks run in order: the head zone first, then logo zones, then empty content for
        /// every other zone.
        /// </summary>
        public virtual async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
        {
            if (string.Compare(widgetZone, ThemeHeadWidgetZone, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // The path holds both the working theme and the store id, e.g. theme Alpha in
                // store 2 gives ~/Themes/Alpha/Content/css/theme.custom-2.css, so each store gets
                // its own stylesheet.
                var customStylesFilePath = $"~/Themes/{await ThemeContext.GetWorkingThemeNameAsync()}/Content/css/theme.custom-{(await StoreContext.GetCurrentStoreAsync()).Id}.css";

                // The file is generated only when absent; an existing file is served as is and is
                // not rebuilt here.
                if (!System.IO.File.Exists(NopFileProvider.MapPath(customStylesFilePath)))
                {
                    // Reads _storeContext directly; it is already set because the StoreContext
                    // property on the path line above resolved it.
                    await CustomCssHelper.WriteCustomThemeStylesToFilesAsync(_pluginSystemName, (await _storeContext.GetCurrentStoreAsync()).Id);
                }

                // The view receives the virtual path of the stylesheet, not its contents.
                return View("~/Plugins/ObneRia.Core/Views/Shared/_CustomCssResource.cshtml", customStylesFilePath);
            }

            // Substring match, so any zone whose name includes "theme_logo" renders the logo.
            if (widgetZone.Contains("theme_logo"))
            {
                // An id of 0 means no logo is configured, so the zone renders nothing.
                if (_logoImageId == 0)
                {
                    return Content(string.Empty);
                }

                var logoImageUrl = string.Empty;

                // When caching is turned off, the URL is fetched on every request.
                if (_doNotCacheLogoImageUrl)
                {
                    logoImageUrl = await PictureService.GetPictureUrlAsync(_logoImageId);
                }
                else
                {
                    // The key includes the picture id and whether the connection is secured, so
                    // http and https URLs are cached separately.
                    var cacheKey = StaticCacheManager.PrepareKeyForDefaultCache(
                        new CacheKey(ThemeCacheKey + "-{0}-{1}"),
                        _logoImageId, WebHelper.IsCurrentConnectionSecured());

                    // The factory runs only on a cache miss.
                    logoImageUrl = await StaticCacheManager.GetAsync(cacheKey,
                        async () => await PictureService.GetPictureUrlAsync(_logoImageId));
                }

                return View(ViewThemeLogo, logoImageUrl);
            }

            // Any zone that is neither the head zone nor a logo zone renders empty content.
            return Content(string.Empty);
        }
        
        /// <summary>
        /// When the category id is not found, this returns an empty model with no name or
        /// subcategories, not null.
        /// </summary>
        protected async Task<CategorySimpleModel> PrepareCategorySimpleModelAsync(int categoryId)
        {
            var model = new CategorySimpleModel();
            var category = await CategoryService.GetCategoryByIdAsync(categoryId);

            if (category != null)
            {
                var subCategories = await CatalogModelFactory.PrepareSubCategoriesAsync(categoryId);

                model.Name = await LocalizationService.GetLocalizedAsync(category, x => x.Name);
                model.SeName = await UrlRecordService.GetSeNameAsync(category);
                model.SubCategories = subCategories;
            }

            return model;
        }

        /// <summary>
        /// Category counts are not cached here, unlike manufacturer and vendor counts.
        /// </summary>
        protected async Task<int> GetCategoryProductsCountAsync(int categoryId)
        {
            // Ids of zero or below return 0 without querying.
            if (categoryId <= 0)
            {
                return 0;
            }

            var categoryIds = new List<int>
            {
                categoryId
            };

            // E.g. category 5 with children 8 and 9 gives the list [5, 8, 9], and the count spans
            // all three.
            if (CatalogSettings.ShowCategoryProductNumberIncludingSubcategories)
            {
                //include subcategories
                categoryIds.AddRange(await CategoryService.GetChildCategoryIdsAsync(parentCategoryId: categoryId, storeId: (await StoreContext.GetCurrentStoreAsync()).Id));
            }

            return await ProductService.GetNumberOfProductsInCategoryAsync(categoryIds, (await StoreContext.GetCurrentStoreAsync()).Id);
        }

        /// <summary>
        /// The result is cached by role set, store and manufacturer; on a miss the count comes from
        /// the product count service for the current store.
        /// </summary>
        protected async Task<int> GetManufacturerProductsCountAsync(int manufacturerId)
        {
            // E.g. roles 1 and 3 in store 2 for manufacturer 7 fill the placeholders with "1,3", 2
            // and 7.
            var cacheKey = StaticCacheManager.PrepareKeyForDefaultCache(ManufacturerProductsCountCacheKey, string.Join(",", await CustomerService.GetCustomerRoleIdsAsync(await WorkContext.GetCurrentCustomerAsync())), (await StoreContext.GetCurrentStoreAsync()).Id, manufacturerId);

            return await StaticCacheManager.GetAsync(cacheKey,
                async () => await ProductsCountService.GetManufacturerProductNumberAsync(manufacturerId, (await StoreContext.GetCurrentStoreAsync()).Id));
        }

        /// <summary>
        /// Mirrors the manufacturer count, using the vendor key and the vendor count query.
        /// </summary>
        protected async Task<int> GetVendorProductsCountAsync(int vendorId)
        {
            var cacheKey = StaticCacheManager.PrepareKeyForDefaultCache(VendorProductsCountCacheKey, string.Join(",", await CustomerService.GetCustomerRoleIdsAsync(await WorkContext.GetCurrentCustomerAsync())), (await StoreContext.GetCurrentStoreAsync()).Id, vendorId);

            return await StaticCacheManager.GetAsync(cacheKey,
                async () => await ProductsCountService.GetVendorProductNumberAsync(vendorId, (await StoreContext.GetCurrentStoreAsync()).Id));
        }

        #endregion
    }
}
