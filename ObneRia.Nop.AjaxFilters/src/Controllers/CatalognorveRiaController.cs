/*
 * Handles the AJAX request that lists a category's products under the posted price, specification,
 * attribute and manufacturer filters, and renders the result with the category's template as a
 * partial view. GetFilteredProducts turns each filter model that was posted into search arguments.
 * AdjustPriceRange first moves a selected price range between tax-inclusive and tax-exclusive
 * terms, and the range is then converted into the primary store currency. The page size and page
 * number are corrected, the custom search runs, and the SetModelDisable helpers update the filter
 * items from the ids the search found. The updated filter models go back to the client as JSON
 * strings on the view model. The template path comes from the regular cache, and a per-category
 * "has products" flag comes from a static cache that is resolved lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Tax;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Framework.UI.Captcha;
using Nop.Web.Models.Catalog;

using ObneRia.Nop.AjaxFilters.Common;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.Models;
using ObneRia.Nop.AjaxFilters.Models.AttributeFilter;
using ObneRia.Nop.AjaxFilters.Models.ManufacturerFilter;
using ObneRia.Nop.AjaxFilters.Models.PriceRangeFilterSlider;
using ObneRia.Nop.AjaxFilters.Models.SpecificationFilter;
using ObneRia.Nop.AjaxFilters.ModelMapping;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.AjaxFilters.Controllers
{
    /// <summary>
    /// Inherits the CatalogController to return the product lists filtered by the AjaxFilters.
    /// </summary>
    public class CatalognorveRiaController : CatalogController
    {
        #region Fields

        /// <summary>
        /// Set by the StaticCacheManager getter from the container's named static cache.
        /// </summary>
        private ICacheManager staticCacheManager;

        /// <summary>
        /// Custom search service. Its SearchProducts result carries the paged products together
        /// with the specification option ids, product variant attribute ids and manufacturer ids it
        /// found, and those ids decide the new filter item states.
        /// </summary>
        private IProductServicenorveRia _productServicenorveRia;

        private IProductService _productService; 

        private ISpecificationAttributeService _specificationAttributeService;

        private IPictureService _pictureService;

        private ICategoryService _categoryService;

        private ILocalizationService _localizationService;

        private ICurrencyService _currencyService;

        private IPriceCalculationService _priceCalculationService;

        private IDiscountServicenorveRia _discountServicenorveRia;

        private ITaxService _taxService;

        private IPermissionService _permissionService;

        private ISettingService _settingService;

        private IPriceFormatter _priceFormatter;

        private NopAjaxFiltersSettings _nopAjaxFiltersSettings;

        private MediaSettings _mediaSettings;

        private CatalogSettings _catalogSettings;

        private TaxSettings _taxSettings;

        private IWorkContext _workContext;

        private IWebHelper _webHelper;

        private ICategoryTemplateService _categoryTemplateService;

        /// <summary>
        /// Regular cache, used here only for the category template view path. It is separate from
        /// the static cache behind StaticCacheManager, which holds the per-category product flags.
        /// </summary>
        private ICacheManager _cacheManager;

        #endregion

        #region Property

        /// <summary>
        /// Each protected property in this region wraps the field of the matching name and has a
        /// private setter. Subclasses can read the services, but only this class assigns them, and
        /// that happens once in the constructor.
        /// </summary>
        protected IProductServicenorveRia ProductServicenorveRia
        {
            get
            {
                return _productServicenorveRia;
            }
            private set
            {
                _productServicenorveRia = value;
            }
        }

        protected IProductService ProductService 
        {
            get
            {
                return _productService;
            }
            private set
            {
                _productService = value; 
            }
        }
        
        protected ISpecificationAttributeService SpecificationAttributeService 
        {
            get
            {
                return _specificationAttributeService;
            }
            private set
            {
                _specificationAttributeService = value; 
            }
        }

        protected IPictureService PictureService 
        {
            get
            {
                return _pictureService;
            }
            private set
            {
                _pictureService = value; 
            }
        }

        protected ICategoryService CategoryService 
        {
            get
            {
                return _categoryService;
            }
            private set
            {
                _categoryService = value; 
            }
        }

        protected ILocalizationService LocalizationService 
        {
            get
            {
                return _localizationService;
            }
            private set
            {
                _localizationService = value; 
            }
        }

        protected ICurrencyService CurrencyService 
        {
            get
            {
                return _currencyService;
            }
            private set
            {
                _currencyService = value; 
            }
        }

        protected IPriceCalculationService PriceCalculationService 
        {
            get
            {
                return _priceCalculationService;
            }
            private set
            {
                _priceCalculationService = value; 
            }
        }

        protected IDiscountServicenorveRia DiscountServicenorveRia
        {
            get
            {
                return _discountServicenorveRia;
            }
            private set
            {
                _discountServicenorveRia = value;
            }
        }

        protected ITaxService TaxService
        {
            get
            {
                return _taxService;
            }
            private set
            {
                _taxService = value;
            }
        }

        protected IPermissionService PermissionService
        {
            get
            {
                return _permissionService;
            }
            private set
            {
                _permissionService = value;
            }
        }

        protected ISettingService SettingService
        {
            get
            {
                return _settingService;
            }
            private set
            {
                _settingService = value;
            }
        }

        protected IPriceFormatter PriceFormatter
        {
            get
            {
                return _priceFormatter;
            }
            private set
            {
                _priceFormatter = value;
            }
        }

        protected NopAjaxFiltersSettings NopAjaxFiltersSettings
        {
            get
            {
                return _nopAjaxFiltersSettings;
            }
            private set
            {
                _nopAjaxFiltersSettings = value;
            }
        }

        protected MediaSettings MediaSettings
        {
            get
            {
                return _mediaSettings;
            }
            private set
            {
                _mediaSettings = value;
            }
        }

        protected CatalogSettings CatalogSettings
        {
            get
            {
                return _catalogSettings;
            }
            private set
            {
                _catalogSettings = value;
            }
        }

        protected TaxSettings TaxSettings
        {
            get
            {
                return _taxSettings;
            }
            private set
            {
                _taxSettings = value;
            }
        }

        protected IWorkContext WorkContext
        {
            get
            {
                return _workContext;
            }
            private set
            {
                _workContext = value;
            }
        }

        protected IWebHelper WebHelper
        {
            get
            {
                return _webHelper;
            }
            private set
            {
                _webHelper = value;
            }
        }

        protected ICategoryTemplateService CategoryTemplateService
        {
            get
            {
                return _categoryTemplateService;
            }
            private set
            {
                _categoryTemplateService = value;
            }
        }

        protected ICacheManager CacheManager
        {
            get
            {
                return _cacheManager;
            }
            private set
            {
                _cacheManager = value;
            }
        }

        /// <summary>
        /// Gets the static cache manager.
        /// </summary>
        public ICacheManager StaticCacheManager
        {
            // Resolved on first read and kept in the field for the life of this controller
            // instance. Later reads reuse the same instance.
            get
            {
                if (this.staticCacheManager == null)
                {
                    // Asks the application's container for the ICacheManager registered under the
                    // Constants.NopStaticCacheManager name, not the default registration that the
                    // constructor's cacheManager comes from.
                    this.staticCacheManager = global::Nop.Core.Infrastructure.EngineContext.Current.ContainerManager.Resolve<ICacheManager>(Constants.NopStaticCacheManager);
                }

                return this.staticCacheManager;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalognorveRiaController"/> class.
        /// </summary>
        /// <param name="categoryService">The category service.</param>
        /// <param name="manufacturerService">The manufacturer service.</param>
        /// <param name="productService">The product service.</param>
        /// <param name="productTemplateService">The product template service.</param>
        /// <param name="categoryTemplateService">The category template service.</param>
        /// <param name="manufacturerTemplateService">The manufacturer template service.</param>
        /// <param name="productAttributeService">The product attribute service.</param>
        /// <param name="productAttributeParser">The product attribute parser.</param>
        /// <param name="workContext">The work context.</param>
        /// <param name="taxService">The tax service.</param>
        /// <param name="currencyService">The currency service.</param>
        /// <param name="pictureService">The picture service.</param>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="priceCalculationService">The price calculation service.</param>
        /// <param name="priceFormatter">The price formatter.</param>
        /// <param name="webHelper">The web helper.</param>
        /// <param name="specificationAttributeService">The specification attribute service.</param>
        /// <param name="customerContentService">The customer content service.</param>
        /// <param name="dateTimeHelper">The date time helper.</param>
        /// <param name="shoppingCartService">The shopping cart service.</param>
        /// <param name="recentlyViewedProductsService">The recently viewed products service.</param>
        /// <param name="compareProductsService">The compare products service.</param>
        /// <param name="workflowMessageService">The workflow message service.</param>
        /// <param name="productTagService">The product tag service.</param>
        /// <param name="orderReportService">The order report service.</param>
        /// <param name="genericAttributeService">The generic attribute service.</param>
        /// <param name="backInStockSubscriptionService">The back in stock subscription service.</param>
        /// <param name="permissionService">The permission service.</param>
        /// <param name="downloadService">The download service.</param>
        /// <param name="customerActivityService">The customer activity service.</param>
        /// <param name="mediaSettings">The media settings.</param>
        /// <param name="catalogSettings">The catalog settings.</param>
        /// <param name="shoppingCartSettings">The shopping cart settings.</param>
        /// <param name="storeInformationSettings">The store information settings.</param>
        /// <param name="localizationSettings">The localization settings.</param>
        /// <param name="customerSettings">The customer settings.</param>
        /// <param name="captchaSettings">The captcha settings.</param>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="staticCacheManager">The static cache manager.</param>
        /// <param name="productServicenorveRia">The product service7 spikes.</param>
        /// <param name="discountServicenorveRia">The discount service7 spikes.</param>
        /// <param name="settingService">The setting service.</param>
        /// <param name="nopAjaxFiltersSettings">The nop ajax filters settings.</param>
        /// <param name="taxSettings">The tax settings.</param>
        public CatalognorveRiaController(
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IProductService productService,
            IProductTemplateService productTemplateService,
            ICategoryTemplateService categoryTemplateService,
            IManufacturerTemplateService manufacturerTemplateService,
            IProductAttributeService productAttributeService,
            IProductAttributeParser productAttributeParser,
            IWorkContext workContext,
            ITaxService taxService,
            ICurrencyService currencyService,
            IPictureService pictureService,
            ILocalizationService localizationService,
            IPriceCalculationService priceCalculationService,
            IPriceFormatter priceFormatter,
            IWebHelper webHelper,
            ISpecificationAttributeService specificationAttributeService,
            ICustomerContentService customerContentService,
            IDateTimeHelper dateTimeHelper,
            IShoppingCartService shoppingCartService,
            IRecentlyViewedProductsService recentlyViewedProductsService,
            ICompareProductsService compareProductsService,
            IWorkflowMessageService workflowMessageService,
            IProductTagService productTagService,
            IOrderReportService orderReportService,
            IGenericAttributeService genericAttributeService,
            IBackInStockSubscriptionService backInStockSubscriptionService,
            IPermissionService permissionService,
            IDownloadService downloadService,
            ICustomerActivityService customerActivityService,
            MediaSettings mediaSettings,
            CatalogSettings catalogSettings,
            ShoppingCartSettings shoppingCartSettings,
            StoreInformationSettings storeInformationSettings,
            LocalizationSettings localizationSettings,
            CustomerSettings customerSettings,
            CaptchaSettings captchaSettings,
            ICacheManager cacheManager,
            ICacheManager staticCacheManager,
            IProductServicenorveRia productServicenorveRia,
            IDiscountServicenorveRia discountServicenorveRia,
            ISettingService settingService,
            NopAjaxFiltersSettings nopAjaxFiltersSettings,
            TaxSettings taxSettings) : 
            base(
                categoryService,
                manufacturerService,
                productService,
                productTemplateService,
                categoryTemplateService,
                manufacturerTemplateService,
                productAttributeService,
                productAttributeParser,
                workContext,
                taxService,
                currencyService,
                pictureService,
                localizationService,
                priceCalculationService,
                priceFormatter,
                webHelper,
                specificationAttributeService,
                customerContentService,
                dateTimeHelper,
                shoppingCartService,
                recentlyViewedProductsService,
                compareProductsService,
                workflowMessageService,
                productTagService,
                orderReportService,
                genericAttributeService,
                backInStockSubscriptionService,
                permissionService,
                downloadService,
                customerActivityService,
                mediaSettings,
                catalogSettings,
                shoppingCartSettings,
                storeInformationSettings,
                localizationSettings,
                customerSettings,
                captchaSettings,
                cacheManager)
        {
            // Keeps its own references to the services and settings the methods below use, besides
            // passing them to the base constructor.
            this.ProductServicenorveRia = productServicenorveRia;
            this.ProductService = productService;
            this.SpecificationAttributeService = specificationAttributeService;
            this.PictureService = pictureService;
            this.CategoryService = categoryService;
            this.LocalizationService = localizationService;
            this.CurrencyService = currencyService;
            this.PriceCalculationService = priceCalculationService;
            this.DiscountServicenorveRia = discountServicenorveRia;
            this.TaxService = taxService;
            this.PermissionService = permissionService;
            this.SettingService = settingService;
            this.PriceFormatter = priceFormatter;
            this.NopAjaxFiltersSettings = nopAjaxFiltersSettings;
            this.CatalogSettings = catalogSettings;
            this.MediaSettings = mediaSettings;
            this.TaxSettings = taxSettings;
            this.WorkContext = workContext;
            this.WebHelper = webHelper;
            this.CategoryTemplateService = categoryTemplateService;
            this.CacheManager = cacheManager;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the filtered products with the given <see cref="PriceRangeFilterModelnorveRia"/>, <see cref="SpecificationFilterModelnorveRia"/>, <see cref="AttributeFilterModelnorveRia"/> and <see cref="ManufacturerFilterModelnorveRia"/>.
        /// </summary>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="priceRangeFilterModelnorveRia">The <see cref="PriceRangeFilterModelnorveRia"/>.</param>
        /// <param name="specificationFiltersModelnorveRia">The <see cref="SpecificationFilterModelnorveRia"/>.</param>
        /// <param name="attributeFiltersModelnorveRia">The <see cref="AttributeFilterModelnorveRia"/>.</param>
        /// <param name="manufacturerFiltersModelnorveRia">The <see cref="ManufacturerFilterModelnorveRia"/>.</param>
        /// <param name="pagingFilteringModel">The catalog paging and filtering model.</param>
        /// <returns>The filtered and paged list partialView with products.</returns>
        public ActionResult GetFilteredProducts(
                                                int categoryId, 
                                                PriceRangeFilterModelnorveRia priceRangeFilterModelnorveRia,
                                                SpecificationFilterModelnorveRia specificationFiltersModelnorveRia,
                                                AttributeFilterModelnorveRia attributeFiltersModelnorveRia,
                                                ManufacturerFilterModelnorveRia manufacturerFiltersModelnorveRia, 
                                                CatalogPagingFilteringModel pagingFilteringModel)
        {
            // A null model means that kind of filter was not posted. These flags are computed once
            // and guard every later step for that filter: building the DTO, the Priority check,
            // updating item states and serializing to JSON.
            var isPriceNull = priceRangeFilterModelnorveRia == null;

            var isNullSpecificationFilters = specificationFiltersModelnorveRia == null;
            var isNullAttributeFilters = attributeFiltersModelnorveRia == null;
            var isNullManufacturerFilters = manufacturerFiltersModelnorveRia == null;

            PriceRange priceRange = null;

            if (!isPriceNull)
            {
                // A posted price model may still have no selected range. In that case priceRange
                // stays null, and minPrice and maxPrice stay null, so the search gets no price
                // bounds.
                priceRange = priceRangeFilterModelnorveRia.SelectedPriceRange;
            }

            decimal? minPrice = null;
            decimal? maxPrice = null;

            // The order matters. The tax adjustment runs first on the range in the working
            // currency, then PriceRangeHelper adjusts it with 0.0001m, and only then are the
            // bounds converted to the primary store currency for the search.
            if (priceRange != null)
            {
                this.AdjustPriceRange(priceRange, categoryId);
                PriceRangeHelper.AdjustPriceRange(priceRange, 0.0001m);

                if (priceRange.From != null)
                {
                    // Each bound is converted on its own. A range with only From set gives a
                    // minPrice and leaves maxPrice null, so the search limits only one side.
                    minPrice = this.CurrencyService.ConvertToPrimaryStoreCurrency(priceRange.From.Value, this.WorkContext.WorkingCurrency);
                }

                if (priceRange.To != null)
                {
                    maxPrice = this.CurrencyService.ConvertToPrimaryStoreCurrency(priceRange.To.Value, this.WorkContext.WorkingCurrency);
                }
            }

            SpecificationFilterModelDTO specificationFilterDTO = null;

            if (!isNullSpecificationFilters)
            {
                // Groups with no selected options are dropped before the search, so they put no
                // limit on the results. For example, groups A with selected ids {3} and B with
                // none send only A.
                specificationFilterDTO = specificationFiltersModelnorveRia.ToDTO();
                specificationFilterDTO.SpecificationFilterDTOs = specificationFilterDTO.SpecificationFilterDTOs
                                                                                .Where(m => m.SelectedFilterIds.Count > 0).ToList();
            }

            AttributeFilterModelDTO attributeFilterDTO = null;

            if (!isNullAttributeFilters)
            {
                attributeFilterDTO = attributeFiltersModelnorveRia.ToDTO();
                // The same pruning applies to attribute groups: only groups with at least one
                // selected product variant id reach the search.
                attributeFilterDTO.AttributeFilterDTOs = attributeFilterDTO.AttributeFilterDTOs
                                                            .Where(m => m.SelectedProductVariantIds.Count > 0).ToList();
            }

            ManufacturerFilterModelDTO manufacturerFilterDTO = null;

            if (!isNullManufacturerFilters)
            {
                // The manufacturer DTO is passed as converted, with no pruning of unselected
                // items.
                manufacturerFilterDTO = manufacturerFiltersModelnorveRia.ToDTO();
            }

            // The category supplies the page size options, the default page size and the template
            // id used further down.
            var category = this.CategoryService.GetCategoryById(categoryId);

            // The posted page size is checked against the options only when customers may pick a
            // page size and the category has an options string.
            if (category.AllowCustomersToSelectPageSize && category.PageSizeOptions != null)
            {
                var temp = category.PageSizeOptions;
                // Splitting on commas and spaces and dropping empty entries turns "12, 24,48" into
                // "12", "24" and "48". A posted PageSize of 24 is kept, while 10 or 0 falls
                // through to the first option.
                var pageSizeOptions = temp.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (pageSizeOptions.Any())
                {
                    // if the current page size is not one of the options, use the first option
                    if (pagingFilteringModel.PageSize <= 0 || !pageSizeOptions.Contains(pagingFilteringModel.PageSize.ToString()))
                    {
                        int temporalPageSize;
                        // The first option replaces the page size only if it parses to a positive
                        // integer. Otherwise the posted value stays, and the fallback below may
                        // still replace it.
                        if (int.TryParse(pageSizeOptions.FirstOrDefault(), out temporalPageSize) && temporalPageSize > 0)
                        {
                            pagingFilteringModel.PageSize = temporalPageSize;
                        }
                    }
                }
            }

            // The last fallback for a page size that is still zero or negative is the category's
            // own PageSize.
            if (pagingFilteringModel.PageSize <= 0)
            {
                pagingFilteringModel.PageSize = category.PageSize;
            }

            // PageNumber is one-based here and is forced to at least 1. The search receives
            // PageNumber - 1, so page 1 becomes index 0.
            if (pagingFilteringModel.PageNumber <= 0)
            {
                pagingFilteringModel.PageNumber = 1;
            }

            // The view model carries the plugin settings as a model so the rendered partial view
            // can read them.
            var model = new ProductsModel
            {
                NopAjaxFiltersSettingsModel = this.NopAjaxFiltersSettings.ToModel()
            };

            // productsModel refers to the same object as model, so every assignment below fills
            // the model that is rendered.
            var productsModel = model;

            // if view mode is set in the pagingFilteringModel, then set this view mode otherwise - set the default view mode from the catalog settings
            if (!string.IsNullOrWhiteSpace(pagingFilteringModel.ViewMode))
            {
                productsModel.ViewMode = pagingFilteringModel.ViewMode;
            }
            else
            {
                productsModel.ViewMode = this.CatalogSettings.DefaultViewMode;
            }

            bool? displayProductsMarkedAsNew = null;

            // The setting decides whether featured products are also listed: false gives
            // displayProductsMarkedAsNew = false, so featured products are left out; true leaves it
            // null, so the search does not filter on the flag.
            bool displayIfMarkedAsNew = this.SettingService.GetSettingByKey("catalogsettings.includefeaturedproductsinnormallists", false);

            if (!displayIfMarkedAsNew)
            {
                displayProductsMarkedAsNew = false;
            }

            // Both cache keys are built from the category id, so the flag is tracked per category.
            var categoryFilteredCacheKey = string.Format(CustomizeCategoryModelCacheEventConsumer.CATEGORY_FILTERED_BY_PAGING_AND_ORDERING_KEY, categoryId);
            var categoryUnfilteredCacheKey = string.Format(CustomizeCategoryModelCacheEventConsumer.CATEGORY_UNFILTERED_BY_PAGING_AND_ORDERING_KEY, categoryId);

            // The flag is true if either cached value is true. A key with no value counts as
            // false, and the second key is read only when the first gives false. The result goes
            // to the search as hasCategoryAnyProducts.
            var hasCategoryAnyProducts = this.StaticCacheManager.Get(categoryFilteredCacheKey, () => false) ||
                                         this.StaticCacheManager.Get(categoryUnfilteredCacheKey, () => false);

            // OrderBy is cast directly to ProductSortingEnum, so its posted numeric value must
            // match a member of that enum. The page index is zero-based. Whether subcategories are
            // included comes from the plugin settings.
            var productResultData = this.ProductServicenorveRia.SearchProducts(
                                                                    categoryId,
                                                                    0,
                                                                    displayProductsMarkedAsNew,
                                                                    minPrice,
                                                                    maxPrice,
                                                                    0,
                                                                    string.Empty,
                                                                    false,
                                                                    this.WorkContext.WorkingLanguage.Id,
                                                                    specificationFilterDTO,
                                                                    attributeFilterDTO,
                                                                    manufacturerFilterDTO,
                                                                    (ProductSortingEnum)pagingFilteringModel.OrderBy,
                                                                    pagingFilteringModel.PageNumber - 1,
                                                                    pagingFilteringModel.PageSize,
                                                                    this.NopAjaxFiltersSettings.IncludeProductsFromSubcategories,
                                                                    hasCategoryAnyProducts,
                                                                    false);

            // The base controller's helper builds the product overview models from the paged list.
            // LoadPagedList then copies that list's paging data into the view's paging context.
            productsModel.Products = this.PrepareProductOverviewModels(productResultData.ProductsPagedList, true, true, null, false, false);

            productsModel.PagingFilteringContext.LoadPagedList(productResultData.ProductsPagedList);

            // Item states change only when at least one posted filter has a non-zero Priority. The
            // price priority is read from the posted model, and the other three from their DTOs.
            // When every priority is 0, all items keep the states they were posted with.
            if ((!isPriceNull && priceRangeFilterModelnorveRia.Priority != 0) ||
                ((!isNullSpecificationFilters && specificationFilterDTO.Priority != 0) ||
                 (!isNullAttributeFilters && attributeFilterDTO.Priority != 0) ||
                 (!isNullManufacturerFilters && manufacturerFilterDTO.Priority != 0)))
            {
                // Each helper changes the posted model's items in place. That is why this runs
                // before serialization: the JSON below then carries the new FilterItemState
                // values.
                if (!isNullSpecificationFilters)
                    this.SetModelDisableStateFilterItemsWhoHaveNoProduct(specificationFiltersModelnorveRia, productResultData.SpecificationOptionIds);

                if (!isNullAttributeFilters)
                    this.SetModelDisableStateFilterItemsWhoHaveNoProduct(attributeFiltersModelnorveRia, productResultData.ProductVariantIds);

                if (!isNullManufacturerFilters)
                    this.SetModelDisableStateFilterManufactureItemsWhoHaveNoProduct(manufacturerFiltersModelnorveRia, productResultData.ManufacturerIds);
            }

            // The posted filter models, not the DTOs, are serialized. A filter that was not posted
            // gets an empty string instead of JSON.
            var serializater = new JavaScriptSerializer();

            var specificationFilterModelnorveRiaJson = string.Empty;

            if (!isNullSpecificationFilters)
            {
                specificationFilterModelnorveRiaJson = serializater.Serialize(specificationFiltersModelnorveRia);
            }

            var attributeFilterModelnorveRiaJson = string.Empty;

            if (!isNullAttributeFilters)
            {
                attributeFilterModelnorveRiaJson = serializater.Serialize(attributeFiltersModelnorveRia);
            }

            var manufacturerFilterModelnorveRiaJson = string.Empty;

            if (!isNullManufacturerFilters)
            {
                manufacturerFilterModelnorveRiaJson = serializater.Serialize(manufacturerFiltersModelnorveRia);
            }

            productsModel.SpecificationFilterModelnorveRiaJson = specificationFilterModelnorveRiaJson;
            productsModel.AttributeFilterModelnorveRiaJson = attributeFilterModelnorveRiaJson;
            productsModel.ManufacturerFilterModelnorveRiaJson = manufacturerFilterModelnorveRiaJson;

            // The cache key is built from the template id, so categories that share a template
            // also share the cached view path.
            var key = string.Format(CategoryPrimaryViewModelCacheEventConsumer.CATEGORY_KEY, category.CategoryTemplateId);

            var template = this.CacheManager.Get(key, () =>
            {
                // This default path is used when the category has no template id or the template
                // lookup returns null.
                var templateViewPath = "CategoryTemplate.ProductsInGridOrLines";
                // Only a positive id is looked up. An id of 0 keeps the default path.
                if (category.CategoryTemplateId > 0)
                {
                    var categoryTemplate = this.CategoryTemplateService.GetCategoryTemplateById(category.CategoryTemplateId);
                    if (categoryTemplate != null)
                        templateViewPath = categoryTemplate.ViewPath;
                }

                return templateViewPath;
            });

            // The partial view renders only the products part of the category page with the chosen
            // template.
            return this.PartialView(template, productsModel);
        }

        /// <summary>
        /// Sets the disable state of the filter items of the <see cref="SpecificationFilterModelnorveRia"/> whether the option have product or not.
        /// </summary>
        /// <param name="specificationFiltersModel">The specification filter model.</param>
        /// <param name="specificationOptionIds">The specification option ids.</param>
        private void SetModelDisableStateFilterItemsWhoHaveNoProduct(SpecificationFilterModelnorveRia specificationFiltersModel, IList<int> specificationOptionIds)
        {
            // Itterate Specification Filter Group
            foreach (var modelWithAttributes in specificationFiltersModel.SpecificationFilterGroups)
            {
                // Itterate Specification Filter Item
                foreach (var filterItem in modelWithAttributes.FilterItems)
                {
                    // A specification item counts as available when its Id is among the option ids
                    // the search returned.
                    var optionHaveFoundProduct = specificationOptionIds.Contains(filterItem.Id);

                    // FilterItemStateManager combines the item's current state with this
                    // availability to produce the new state, so the result depends on the state
                    // the client posted.
                    filterItem.FilterItemState = FilterItemStateManager.GetNewStateBaseOnOptionAvailability(filterItem.FilterItemState, optionHaveFoundProduct);
                }
            }
        }

        /// <summary>
        /// Sets the disable state of the filter items of the <see cref="AttributeFilterModelnorveRia"/> whether the option have product or not.
        /// </summary>
        /// <param name="attributeFiltersModel">The attribute filter model.</param>
        /// <param name="productVariantIds">The product variant attribute IDs found on the products.</param>
        private void SetModelDisableStateFilterItemsWhoHaveNoProduct(AttributeFilterModelnorveRia attributeFiltersModel, IList<int> productVariantIds)
        {
            // Itterate Attribute Filter Group
            foreach (var modelWithAttributes in attributeFiltersModel.AttributeFilterGroups)
            {
                // Itterate Attribute Filter Item
                foreach (var filterItem in modelWithAttributes.FilterItems)
                {
                    // An attribute item can stand for several product variant attribute ids, and
                    // it is available if any of them was found. For example, item ids {5, 9}
                    // against found ids {9, 12} overlap on 9, so the item counts as available.
                    var optionHaveFoundProduct = filterItem.ProductVariantAttributeIds.Intersect(productVariantIds).Any();
                    filterItem.FilterItemState = FilterItemStateManager.GetNewStateBaseOnOptionAvailability(filterItem.FilterItemState, optionHaveFoundProduct);
                }
            }
        }

        /// <summary>
        /// Sets the disable state of the filter items of the <see cref="ManufacturerFilterModelnorveRia"/> whether the option have product or not.
        /// </summary>
        /// <param name="manufacturerFiltersModel">The manufacturer filter model.</param>
        /// <param name="manufacturerIds">The manufacturer ids.</param>
        private void SetModelDisableStateFilterManufactureItemsWhoHaveNoProduct(ManufacturerFilterModelnorveRia manufacturerFiltersModel, IList<int> manufacturerIds)
        {
            // Itterate Manufacturer Filter Item
            foreach (var filterItem in manufacturerFiltersModel.ManufacturerFilterItems)
            {
                // A manufacturer item is matched by its own Id against the manufacturer ids the
                // search returned.
                var optionHaveFoundProduct = manufacturerIds.Contains(filterItem.Id);

                filterItem.FilterItemState = FilterItemStateManager.GetNewStateBaseOnOptionAvailability(filterItem.FilterItemState, optionHaveFoundProduct);
            }
        }

        /// <summary>
        /// Adjusts the price range.
        /// </summary>
        /// <param name="priceRange">The price range.</param>
        /// <param name="defaultCategoryId">The default category identifier.</param>
        private void AdjustPriceRange(PriceRange priceRange, int defaultCategoryId)
        {
            // One tax rate is used for the whole range: the rate of the first taxable product
            // variant in the category. If the category has none, the range is left unchanged.
            var productVariantWithTaxCategory = this.ProductServicenorveRia.GetFirstTaxableProductVariantInCategory(defaultCategoryId);

            if (productVariantWithTaxCategory == null)
            {
                return;
            }

            var productVariantWithTaxCategoryTaxCategoryId = productVariantWithTaxCategory.TaxCategoryId;

            // The rate comes from that variant's tax category for the current customer and is a
            // percentage, for example 20 for 20%.
            var productVariantTaxRate = this.TaxService.GetTaxRate(productVariantWithTaxCategoryTaxCategoryId, this.WorkContext.CurrentCustomer);

            // With a zero rate both formulas below would leave the bounds unchanged, so the method
            // returns early.
            if (productVariantTaxRate == 0)
            {
                return;
            }

            var workingTaxDisplayType = this.WorkContext.TaxDisplayType;

            var pricesIncludeTax = this.TaxSettings.PricesIncludeTax;

            // Stored prices include tax but are shown without it, so each entered bound gets the
            // tax added. For example, From 100 at rate 20 becomes 100 + 100 × 0.2 = 120. Any other
            // combination of settings leaves the range unchanged.
            if (pricesIncludeTax && workingTaxDisplayType == TaxDisplayType.ExcludingTax)
            {
                if (priceRange.From != null)
                {
                    priceRange.From = priceRange.From + ((priceRange.From * (productVariantTaxRate / 100)));
                }

                if (priceRange.To != null)
                {
                    priceRange.To = priceRange.To + ((priceRange.To * (productVariantTaxRate / 100)));
                }
            }
            else if (!pricesIncludeTax && workingTaxDisplayType == TaxDisplayType.IncludingTax)
            {
                if (priceRange.From != null)
                {
                    // Stored prices exclude tax but are shown with it, so each bound is divided by
                    // (rate / 100 + 1). For example, To 120 at rate 20 becomes 120 / 1.2 = 100.
                    priceRange.From = priceRange.From / ((productVariantTaxRate / 100) + 1);
                }

                if (priceRange.To != null)
                {
                    priceRange.To = priceRange.To / ((productVariantTaxRate / 100) + 1);
                }
            }
        }

        #endregion
    }
}
