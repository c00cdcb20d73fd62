// Stand-in for the older host platform: the store's catalog controller (category and manufacturer
// pages with their meta data) in the shape the plugins derive from (its constructor's 38 arguments),
// its product boxes, and the category page's paging with the category's own price range and
// specification filters; its other parts are in Catalog.cs and ProductPage.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Tax;
using Nop.Web.Framework.UI.Captcha;
using Nop.Web.Framework.UI.Paging;
using Nop.Web.Models.Catalog;

namespace Nop.Web.Models.Catalog
{
    public partial class CategoryModel
    {
        public CategoryModel()
        {
            SubCategories = new List<CategoryModel>();
            Products = new List<ProductOverviewModel>();
            PagingFilteringContext = new CatalogPagingFilteringModel();
        }

        public CatalogPagingFilteringModel PagingFilteringContext { get; set; }
    }

    /// <summary>
    /// Paging (PageNumber is 1-based), sorting and view mode of a product list, and the category's
    /// own filters.
    /// </summary>
    public class CatalogPagingFilteringModel : IPageableModel
    {
        public CatalogPagingFilteringModel()
        {
            PriceRangeFilter = new PriceRangeFilterModel();
            SpecificationFilter = new SpecificationFilterModel();
        }

        public int OrderBy { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string ViewMode { get; set; }
        public int PageIndex { get; private set; }
        public int TotalItems { get; private set; }
        public int TotalPages { get; private set; }
        public PriceRangeFilterModel PriceRangeFilter { get; set; }
        public SpecificationFilterModel SpecificationFilter { get; set; }

        public void LoadPagedList<T>(IPagedList<T> pagedList)
        {
            PageIndex = pagedList.PageIndex;
            PageNumber = pagedList.PageIndex + 1;
            PageSize = pagedList.PageSize;
            TotalItems = pagedList.TotalCount;
            TotalPages = pagedList.TotalPages;
        }

        public class PriceRangeFilterModel
        {
            public PriceRangeFilterModel()
            {
                Items = new List<string>();
            }

            public bool Enabled { get; set; }
            /// <summary>
            /// The price ranges are plain strings in this stub, while the host's items hold each
            /// range's ends and a link that applies the filter.
            /// </summary>
            public IList<string> Items { get; set; }
        }

        public class SpecificationFilterModel
        {
            public SpecificationFilterModel()
            {
                Items = new List<string>();
            }

            public bool Enabled { get; set; }
            public IList<string> Items { get; set; }
        }
    }
}

namespace Nop.Web.Controllers
{
    public partial class CatalogController : BaseNopController
    {
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IPriceFormatter _priceFormatter;
        private readonly IRecentlyViewedProductsService _recentlyViewedProductsService;
        private readonly ICompareProductsService _compareProductsService;

        /// <summary>
        /// Most of the 38 arguments are ignored in this stub and only eight services are kept in
        /// fields, while the host keeps each injected service and setting for its own use.
        /// </summary>
        public CatalogController(ICategoryService categoryService, IManufacturerService manufacturerService,
            IProductService productService, IProductTemplateService productTemplateService,
            ICategoryTemplateService categoryTemplateService, IManufacturerTemplateService manufacturerTemplateService,
            IProductAttributeService productAttributeService, IProductAttributeParser productAttributeParser,
            IWorkContext workContext, ITaxService taxService,
            ICurrencyService currencyService, IPictureService pictureService,
            ILocalizationService localizationService, IPriceCalculationService priceCalculationService,
            IPriceFormatter priceFormatter, IWebHelper webHelper,
            ISpecificationAttributeService specificationAttributeService, ICustomerContentService customerContentService,
            IDateTimeHelper dateTimeHelper, IShoppingCartService shoppingCartService,
            IRecentlyViewedProductsService recentlyViewedProductsService, ICompareProductsService compareProductsService,
            IWorkflowMessageService workflowMessageService, IProductTagService productTagService,
            IOrderReportService orderReportService, IGenericAttributeService genericAttributeService,
            IBackInStockSubscriptionService backInStockSubscriptionService, IPermissionService permissionService,
            IDownloadService downloadService, ICustomerActivityService customerActivityService,
            MediaSettings mediaSettings, CatalogSettings catalogSettings,
            ShoppingCartSettings shoppingCartSettings, StoreInformationSettings storeInformationSettings,
            LocalizationSettings localizationSettings, CustomerSettings customerSettings,
            CaptchaSettings captchaSettings, ICacheManager cacheManager)
        {
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _productService = productService;
            _priceFormatter = priceFormatter;
            _recentlyViewedProductsService = recentlyViewedProductsService;
            _compareProductsService = compareProductsService;
            _specificationAttributeService = specificationAttributeService;
            _customerContentService = customerContentService;
        }

        /// <summary>
        /// The price of a variant now: its special price while that is open, else its price.
        /// </summary>
        private static decimal CurrentPrice(ProductVariant variant)
        {
            var now = DateTime.UtcNow;
            return variant.SpecialPrice.HasValue && (!variant.SpecialPriceStartDateTimeUtc.HasValue || variant.SpecialPriceStartDateTimeUtc < now) &&
                   (!variant.SpecialPriceEndDateTimeUtc.HasValue || variant.SpecialPriceEndDateTimeUtc > now) ? variant.SpecialPrice.Value : variant.Price;
        }

        /// <summary>
        /// The product boxes: name, short description, slug and, when asked, the lowest price of
        /// the variants (the store has no pictures or box specifications). A box's buy button adds
        /// the product's only variant: it is hidden when the product has none or several, or when
        /// that variant's button is disabled.
        /// </summary>
        protected IEnumerable<ProductOverviewModel> PrepareProductOverviewModels(IEnumerable<Product> products,
            bool preparePriceModel = true, bool preparePictureModel = true, int? productThumbPictureSize = null,
            bool prepareSpecificationAttributes = false, bool forceRedirectionAfterAddingToCart = false)
        {
            var models = new List<ProductOverviewModel>();
            foreach (var product in products)
            {
                var model = new ProductOverviewModel { Id = product.Id, Name = product.Name, ShortDescription = product.ShortDescription, SeName = product.GetSeName() };
                if (preparePriceModel)
                {
                    var variants = _productService.GetProductVariantsByProductId(product.Id);
                    model.ProductPrice.DisableBuyButton = variants.Count != 1 || variants[0].DisableBuyButton;
                    if (variants.Count > 0)
                        model.ProductPrice.Price = _priceFormatter.FormatPrice(variants.Min(v => CurrentPrice(v)));
                }
                models.Add(model);
            }
            return models;
        }

        private IList<Product> VisibleProducts(IEnumerable<int> productIds)
        {
            return productIds.Select(id => _productService.GetProductById(id)).Where(p => p != null && p.Published && !p.Deleted).ToList();
        }

        /// <summary>
        /// The command's paging, sorting, view mode and filters are ignored here, and LoadPagedList
        /// is never called: every visible product of the category is listed at once, while the host
        /// pages the list by the command and applies the chosen price and specification filters.
        /// </summary>
        public virtual ActionResult Category(int categoryId, CatalogPagingFilteringModel command)
        {
            var category = _categoryService.GetCategoryById(categoryId);
            if (category == null || !category.Published || category.Deleted)
                return HttpNotFound();

            var products = VisibleProducts(_categoryService.GetProductCategoriesByCategoryId(categoryId).Select(pc => pc.ProductId));
            var model = new CategoryModel
            {
                Id = category.Id, Name = category.Name, Description = category.Description, SeName = category.GetSeName(),
                MetaTitle = category.MetaTitle, MetaDescription = category.MetaDescription, MetaKeywords = category.MetaKeywords
            };
            model.SubCategories = _categoryService.GetAllCategoriesByParentCategoryId(categoryId)
                .Select(c => new CategoryModel { Id = c.Id, Name = c.Name, SeName = c.GetSeName() }).ToList();
            model.Products = PrepareProductOverviewModels(products).ToList();

            // the category's price ranges ("from-to;…", either end may be empty) and the
            // specifications of its products
            var priceFilter = model.PagingFilteringContext.PriceRangeFilter;
            foreach (var range in (category.PriceRanges ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var ends = range.Split('-');
                priceFilter.Items.Add(ends[0].Trim() + " - " + (ends.Length > 1 ? ends[1].Trim() : string.Empty));
            }
            priceFilter.Enabled = priceFilter.Items.Count > 0;
            var specificationFilter = model.PagingFilteringContext.SpecificationFilter;
            specificationFilter.Items = products.SelectMany(p => p.ProductSpecificationAttributes)
                .Select(psa => psa.SpecificationAttributeOption).Where(o => o != null)
                .Select(o => o.SpecificationAttribute.Name + ": " + o.Name).Distinct().OrderBy(s => s).ToList();
            specificationFilter.Enabled = specificationFilter.Items.Count > 0;
            return View(model);
        }

        /// <summary>
        /// As in Category, the command is ignored here and all visible products come back unpaged.
        /// </summary>
        public virtual ActionResult Manufacturer(int manufacturerId, CatalogPagingFilteringModel command)
        {
            var manufacturer = _manufacturerService.GetManufacturerById(manufacturerId);
            if (manufacturer == null || !manufacturer.Published || manufacturer.Deleted)
                return HttpNotFound();

            return View(new ManufacturerModel
            {
                Id = manufacturer.Id,
                Name = manufacturer.Name,
                Description = manufacturer.Description,
                SeName = manufacturer.GetSeName(),
                MetaTitle = manufacturer.MetaTitle,
                MetaDescription = manufacturer.MetaDescription,
                MetaKeywords = manufacturer.MetaKeywords,
                Products = PrepareProductOverviewModels(VisibleProducts(_manufacturerService.GetProductManufacturersByManufacturerId(manufacturerId).Select(pm => pm.ProductId))).ToList()
            });
        }
    }
}
