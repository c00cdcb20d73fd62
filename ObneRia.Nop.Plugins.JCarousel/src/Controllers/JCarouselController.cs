/*
 * Renders jCarousel partial views on top of the catalog controller, either from a carousel looked
 * up by name or from every carousel assigned to a widget zone. A carousel's DataSourceType string
 * picks which product, category or manufacturer list fills the items, and the product, category
 * and manufacturer ids come from the current route values. Before any list is built,
 * SetNumberOfItems and SetJCarouselImageSize copy the carousel's count and picture size into two
 * instance fields that the data-source methods read. Items are then mapped into JCarouselItemModel
 * entries. The carousel's own settings are mapped beside them with a generated HTML element id, a
 * localized title and the plugin theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Tax;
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
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Media;
using ObneRia.Nop.Core;
using ObneRia.Nop.Framework.ActionResults;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.ModelMappings;
using ObneRia.Nop.Plugins.JCarousel.Models;
using ObneRia.Nop.Plugins.JCarousel.Services;
using Nop.Web.Framework.UI.Captcha;
using ObneRia.Nop.Framework.Theme;

namespace ObneRia.Nop.Plugins.JCarousel.Controllers
{
    /// <summary>
    /// Inherits CatalogController so it can call the base PrepareProductOverviewModels to build
    /// product overview models.
    /// </summary>
    public class JCarouselController : CatalogController
    {
        #region Fields

        private readonly IJCarouselService _jCarouselService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IPictureService _pictureService;
        private readonly ILocalizationService _localizationService;
        private readonly IWebHelper _webHelper;
        private readonly IRecentlyViewedProductsService _recentlyViewedProductsService;
        private readonly IOrderReportService _orderReportService;
        private readonly MediaSettings _mediaSettings;
        /// <summary>
        /// Second MediaSettings instance, held apart from _mediaSettings; GetManufacturers reads
        /// its manufacturer thumbnail size, while GetSiblingCategories reads the category size from
        /// _mediaSettings.
        /// </summary>
        private readonly MediaSettings _mediaSetting;
        private readonly CatalogSettings _catalogSettings;
        private readonly ICacheManager _cacheManager;
        /// <summary>
        /// Per-request limit taken from the carousel and never negative; the Get* methods read it,
        /// so SetNumberOfItems must run before them. A value of 0 makes the limited sources return
        /// no items.
        /// </summary>
        private int _numberOfItems;
        /// <summary>
        /// Picture size taken from the carousel and never negative; 0 means the default thumbnail
        /// sizes are used instead.
        /// </summary>
        private int _jCarouselImageSize;

        #endregion
        #region Constructors

        /// <summary>
        /// Every dependency except jCarouselService and mediaSetting is forwarded to the base
        /// constructor; this class also keeps its own references to the services it calls directly.
        /// </summary>
        public JCarouselController(ICategoryService categoryService, IManufacturerService manufacturerService,
            IProductService productService, IProductTemplateService productTemplateService,
            ICategoryTemplateService categoryTemplateService, IManufacturerTemplateService manufacturerTemplateService,
            IProductAttributeService productAttributeService, IProductAttributeParser productAttributeParser,
            IWorkContext workContext, ITaxService taxService, ICurrencyService currencyService, IPictureService pictureService,
            ILocalizationService localizationService, IPriceCalculationService priceCalculationService,
            IPriceFormatter priceFormatter, IWebHelper webHelper, ISpecificationAttributeService specificationAttributeService,
            ICustomerContentService customerContentService, IDateTimeHelper dateTimeHelper,
            IShoppingCartService shoppingCartService, IRecentlyViewedProductsService recentlyViewedProductsService,
            ICompareProductsService compareProductsService, IWorkflowMessageService workflowMessageService,
            IProductTagService productTagService, IOrderReportService orderReportService,
            IGenericAttributeService genericAttributeService, IBackInStockSubscriptionService backInStockSubscriptionService,
            IPermissionService permissionService, IDownloadService downloadService, ICustomerActivityService customerActivityService,
            MediaSettings mediaSettings, CatalogSettings catalogSettings, ShoppingCartSettings shoppingCartSettings,
            StoreInformationSettings storeInformationSettings, LocalizationSettings localizationSettings,
            CustomerSettings customerSettings, CaptchaSettings captchaSettings, ICacheManager cacheManager,
            IJCarouselService jCarouselService, MediaSettings mediaSetting)
             : base(
                categoryService, manufacturerService, productService, productTemplateService, categoryTemplateService,
                manufacturerTemplateService, productAttributeService, productAttributeParser, workContext, taxService,
                currencyService, pictureService, localizationService, priceCalculationService, priceFormatter,
                webHelper, specificationAttributeService, customerContentService, dateTimeHelper, shoppingCartService,
                recentlyViewedProductsService, compareProductsService, workflowMessageService,
                productTagService, orderReportService, genericAttributeService, backInStockSubscriptionService, permissionService,
                downloadService, customerActivityService, mediaSettings, catalogSettings, shoppingCartSettings,
                storeInformationSettings, localizationSettings, customerSettings, captchaSettings, cacheManager)
        {
            _jCarouselService = jCarouselService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _productService = productService;
            _workContext = workContext;
            _pictureService = pictureService;
            _localizationService = localizationService;
            _webHelper = webHelper;
            _recentlyViewedProductsService = recentlyViewedProductsService;
            _orderReportService = orderReportService;
            _mediaSettings = mediaSettings;
            _mediaSetting = mediaSetting;
            _cacheManager = cacheManager;
            _catalogSettings = catalogSettings;
        }

        #endregion
        /// <summary>
        /// When productModels is supplied, those models become the items exactly as given, and only
        /// the settings come from the stored carousel. Without it, the items are loaded from the
        /// carousel's data source.
        /// </summary>
        public ActionResult JCarousel(string carouselName, IEnumerable<ProductOverviewModel> productModels = null)
        {
            var jCarousel = _jCarouselService.GetCarouselByName(carouselName);
            if (jCarousel == null)
            {
                // An unknown carousel name renders nothing, so the page that hosts it still
                // renders without the carousel.
                return Content("");
            }

            var jcarousel = new JCarouselModel();

            if (productModels != null)
            {
                // Both fields are set just as on the data-source path, although mapping ready-made
                // overview models reads neither, so the count does not trim productModels.
                this.SetNumberOfItems(jCarousel);
                this.SetJCarouselImageSize(jCarousel);
                jcarousel.Items = this.CreateJCarouselProductModel(productModels);
                PrepareJCarouselSettingsModel(jCarousel, jcarousel);
            }
            else
            {
                jcarousel = this.PrepareJCarouselModel(jCarousel);
            }



            // Both paths end in the same "JCarousel" partial view.
            return PartialView("JCarousel", jcarousel);

        }

        /// <summary>
        /// Renders one "JCarousel" view for each carousel widget registered in the zone and
        /// combines them into one aggregate result. A zone with no widgets returns empty content.
        /// </summary>
        public ActionResult WidgetJCarousel(string widgetZone)
        {
            IList<CarouselWidget> carouselWidgets = this._jCarouselService.GetCarouselWidgetsByWidgetZone(widgetZone);
            if (carouselWidgets.Count > 0)
            {
                AggregateActionResultnorveRia aggregateActionResult = new AggregateActionResultnorveRia();

                foreach (var carouselWidget in carouselWidgets)
                {
                    var carousel = _jCarouselService.GetCarouselById(carouselWidget.CarouselId);
                    // PrepareJCarouselModel resets the shared count and image size for each
                    // carousel, so one carousel's settings never leak into the next.
                    var carouselModel = this.PrepareJCarouselModel(carousel);

                   
                    // CreateView is used instead of PartialView so each result gets its own
                    // ViewData holding its own model.
                    var actionResult = this.CreateView("JCarousel", carouselModel);
                    aggregateActionResult.AddActionResult(actionResult);
                }

                return aggregateActionResult;
            }

            return Content(string.Empty);
        }

        #region Utilities

        /// <summary>
        /// View(viewName, model) sets the model on the controller's shared ViewData and hands that
        /// same dictionary to the result. With several results in one aggregate, they would all
        /// render the last model. Giving each result a fresh dictionary keeps its own model, but it
        /// also drops any other ViewData entries.
        /// </summary>
        private ActionResult CreateView(string viewName, object model)
        {
            var result = View(viewName, model);
            result.ViewData = new ViewDataDictionary
            {
                Model = model
            };

            return result;
        }

        /// <summary>
        /// The order matters: the two setters must run before PrepareJCarouselProductsModel,
        /// because the product queries read _numberOfItems and _jCarouselImageSize.
        /// </summary>
        private JCarouselModel PrepareJCarouselModel(Carousel jCarousel)
        {
            var jcarousel = new JCarouselModel();

            this.SetNumberOfItems(jCarousel);
            this.SetJCarouselImageSize(jCarousel);

            this.PrepareJCarouselProductsModel(jCarousel.DataSourceType, jcarousel);
            PrepareJCarouselSettingsModel(jCarousel, jcarousel);

            return jcarousel;
        }

        /// <summary>
        /// Negative counts are clamped to 0. For example, -5 becomes 0 and 8 stays 8. A 0 makes
        /// Take(0) and the loop in GetManufacturers yield empty lists.
        /// </summary>
        private void SetNumberOfItems(Carousel jCarousel)
        {
            if (jCarousel.NumberOfItems >= 0)
            {
                this._numberOfItems = jCarousel.NumberOfItems;
            }
            else
            {
                this._numberOfItems = 0;
            }
        }

        /// <summary>
        /// Negative sizes are clamped to 0. A positive size such as 120 is passed to the overview
        /// and picture methods, while 0 falls back to the default thumbnail sizes.
        /// </summary>
        private void SetJCarouselImageSize(Carousel jCarousel)
        {
            if (jCarousel.ImageSize >= 0)
            {
                this._jCarouselImageSize = jCarousel.ImageSize;
            }
            else
            {
                this._jCarouselImageSize = 0;
            }
        }

        /// <summary>
        /// Static because it only reads the carousel entity. It maps the stored settings, then
        /// overwrites the element id and the title, and picks the theme from the plugin's system
        /// name.
        /// </summary>
        private static void PrepareJCarouselSettingsModel(Carousel jCarousel, JCarouselModel jCarouselModel)
        {
            jCarouselModel.Settings = jCarousel.ToModel();

            jCarouselModel.Settings.CarouselHtmlElementId = GetCarouselHtmlElementId(jCarousel);

            jCarouselModel.Settings.Title = jCarousel.GetLocalized(x => x.Title);

            jCarouselModel.Theme = ThemeHelper.GetPluginTheme("ObneRia.Nop.Plugins.JCarousel");
        }

        /// <summary>
        /// Builds the element id by joining the name's space-separated parts and appending a random
        /// number from 0 to 599. For example, "Best Sellers" with a draw of 42 gives
        /// "BestSellers42". Only spaces are removed, and the suffix changes on each render.
        /// </summary>
        private static string GetCarouselHtmlElementId(Carousel jCarouselSettings)
        {
            var parts = jCarouselSettings.Name.Split(' ');
            var rand = new Random();
            var randomNumber = rand.Next(0, 600);
            string carouselHtmlElementId = string.Empty;

            // Concatenates the parts in order, starting from the empty string, which removes the
            // spaces from the name.
            carouselHtmlElementId = parts.Aggregate(carouselHtmlElementId, (current, part) => current + part);

            carouselHtmlElementId = carouselHtmlElementId + randomNumber;

            return carouselHtmlElementId;
        }

        /// <summary>
        /// Route values that are absent leave the matching id at 0. Sources that need a product,
        /// category or manufacturer skip filling Items when that id is 0. An unrecognised
        /// DataSourceType also leaves Items as JCarouselModel initialises it.
        /// </summary>
        private void PrepareJCarouselProductsModel(string carouselDisplayData, JCarouselModel jCarouselModel)
        {
            int categoryId = 0;
            if (Url.RequestContext.RouteData.Values.Keys.Contains("categoryId"))
            {
                // The route value is converted through its string form; a value that is not an
                // integer makes Convert.ToInt32 throw.
                categoryId = Convert.ToInt32(Url.RequestContext.RouteData.Values["categoryId"].ToString());
            }
            int productId = 0;
            if (Url.RequestContext.RouteData.Values.Keys.Contains("productId"))
            {
                productId = Convert.ToInt32(Url.RequestContext.RouteData.Values["productId"].ToString());
            }
            int manufacturerId = 0;
            if (Url.RequestContext.RouteData.Values.Keys.Contains("manufacturerId"))
            {
                manufacturerId = Convert.ToInt32(Url.RequestContext.RouteData.Values["manufacturerId"].ToString());
            }

            switch (carouselDisplayData)
            {
                case "HomePageFeaturedProducts":
                    jCarouselModel.Items = this.CreateJCarouselProductModel(GetFeaturedProducts());
                    break;
                case "RelatedProducts":
                    if (productId != 0)
                    {
                        jCarouselModel.Items = CreateJCarouselProductModel(GetRelatedProducts(productId));
                    }
                    break;
                case "AlsoPurchasedProducts":
                    if (productId != 0)
                    {
                        jCarouselModel.Items = this.CreateJCarouselProductModel(GetProductsAlsoPurchased(productId));
                    }
                    break;
                case "CategoryFeaturedProducts":
                    if (categoryId != 0)
                    {
                        jCarouselModel.Items = this.CreateJCarouselProductModel(GetCatgegoryFeaturedProducts(categoryId));
                    }
                    break;
                case "RecentlyViewedProducts":
                    jCarouselModel.Items = this.CreateJCarouselProductModel(GetRecentlyViewedProducts());
                    break;
                case "RecentlyAddedProducts":
                    jCarouselModel.Items = this.CreateJCarouselProductModel(GetRecentlyAddedProducts());
                    break;
                case "BestSellersProducts":
                    jCarouselModel.Items = this.CreateJCarouselProductModel(GetBestSellersProducts());
                    break;
                case "ManufacturerFeaturedProducts":
                    if (manufacturerId != 0)
                    {
                        jCarouselModel.Items = this.CreateJCarouselProductModel(this.GetManufacturerFeaturedProducts(manufacturerId));
                    }
                    break;
                case "ProductsFromTheSameCategory":
                    if (productId != 0)
                    {
                        jCarouselModel.Items = this.CreateJCarouselProductModel(GetProductsFromTheSameCategory(productId));
                    }
                    break;
                case "SiblingCategories":
                    // This is the only case that gets both ids, because GetSiblingCategories can
                    // start from either a category or a product.
                    jCarouselModel.Items = this.GetSiblingCategories(productId, categoryId);
                    break;
                case "Manufacturers":
                    // Manufacturers are already turned into ManufacturerModel with pictures by
                    // GetManufacturers, so they use the manufacturer mapping instead of the
                    // product overview path.
                    jCarouselModel.Items = this.CreateJCarouselManufacturerModel(GetManufacturers());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With a positive _jCarouselImageSize, calls the base PrepareProductOverviewModels
        /// overload that takes a picture size, passing two true flags and the size. Otherwise it
        /// calls the default overload, and then maps the overview models to carousel items.
        /// </summary>
        private IList<JCarouselItemModel> CreateJCarouselProductModel(IEnumerable<Product> products)
        {
            IEnumerable<ProductOverviewModel> modelList;
            if (this._jCarouselImageSize > 0)
            {
                modelList = PrepareProductOverviewModels(products, true, true, _jCarouselImageSize);
            }
            else
            {
                modelList = PrepareProductOverviewModels(products);
            }

            return CreateJCarouselProductModel(modelList);
        }

        /// <summary>
        /// Copies the display fields of each overview model into a carousel item; the picture and
        /// price models are assigned, not rebuilt.
        /// </summary>
        private IList<JCarouselItemModel> CreateJCarouselProductModel(IEnumerable<ProductOverviewModel> productModels)
        {
            return productModels
            .Select(product => new JCarouselItemModel
            {
                Id = product.Id,
                Name = product.Name,
                PictureModel = product.DefaultPictureModel,
                ProductPriceModel = product.ProductPrice,
                SeName = product.SeName,
                ShortDescription = product.ShortDescription
            }).ToList();
        }

        /// <summary>
        /// Manufacturer items carry only id, name, picture and SeName; the price model and short
        /// description stay unset.
        /// </summary>
        private IList<JCarouselItemModel> CreateJCarouselManufacturerModel(IEnumerable<ManufacturerModel> manufacturerModels)
        {
            return manufacturerModels
                .Select(manufacturer => new JCarouselItemModel
                {
                    Id = manufacturer.Id,
                    Name = manufacturer.Name,
                    PictureModel = manufacturer.PictureModel,
                    SeName = manufacturer.SeName,

                }).ToList();
        }

        private IEnumerable<Product> GetFeaturedProducts()
        {
            // Keeps the first _numberOfItems of the home-page products in the order the service
            // returns them.
            return this._productService.GetAllProductsDisplayedOnHomePage().Take(this._numberOfItems);
        }

        /// <summary>
        /// For each relation record returned for productId, loads the product in ProductId2 and
        /// keeps it only if it exists and has at least one variant. _numberOfItems is not applied,
        /// so every qualifying related product is returned.
        /// </summary>
        private IEnumerable<Product> GetRelatedProducts(int productId)
        {
            List<Product> relatedProducts = new List<Product>();
            foreach (var relatedProduct in _productService.GetRelatedProductsByProductId1(productId))
            {
                var product = _productService.GetProductById(relatedProduct.ProductId2);
                if (product != null)
                {
                    var productVariants = _productService.GetProductVariantsByProductId(product.Id);
                    if (productVariants.Count > 0)
                    {
                        relatedProducts.Add(product);
                    }
                }
            }

            return relatedProducts;
        }

        private IEnumerable<Product> GetProductsAlsoPurchased(int productId)
        {
            // The count is handed to the report service, which limits the list.
            return _orderReportService.GetProductsAlsoPurchasedById(productId, _numberOfItems);
        }

        private IEnumerable<Product> GetRecentlyViewedProducts()
        {
            return _recentlyViewedProductsService.GetRecentlyViewedProducts(_numberOfItems);
        }

        /// <summary>
        /// The first two SearchProducts arguments, category and manufacturer, are 0, so there is no
        /// filter. Results are sorted by CreatedOn, and page 0 with page size _numberOfItems gives
        /// the newest products first.
        /// </summary>
        private IEnumerable<Product> GetRecentlyAddedProducts()
        {
            IList<int> productIds;
            return _productService.SearchProducts(0, 0, null, null, null, 0, null, false, _workContext.WorkingLanguage.Id,
                null, ProductSortingEnum.CreatedOn, 0, _numberOfItems, false, out productIds);
        }

        /// <summary>
        /// The search runs only when the category reports at least one featured product. It passes
        /// true as the third argument, as the manufacturer search does. The page size is
        /// int.MaxValue, so _numberOfItems does not limit this list.
        /// </summary>
        private IEnumerable<Product> GetCatgegoryFeaturedProducts(int categoryId)
        {
            if (_categoryService.GetTotalNumberOfFeaturedProducts(categoryId) > 0)
            {
                IList<int> productIds;
                return _productService.SearchProducts(categoryId, 0, true, null, null, 0, null, false,
                    _workContext.WorkingLanguage.Id, null, ProductSortingEnum.Position, 0, int.MaxValue, false, out productIds);
            }
            else
            {
                return new List<Product>();
            }
        }

        /// <summary>
        /// Uses only the first category returned for the product; a product with no categories
        /// yields an empty list. The search page size is int.MaxValue, so the list is not limited
        /// to _numberOfItems.
        /// </summary>
        private IEnumerable<Product> GetProductsFromTheSameCategory(int productId)
        {
            IList<ProductCategory> productCategories = _categoryService.GetProductCategoriesByProductId(productId);
            List<int> productCategoryIds =
                productCategories.Select(productCategory => productCategory.CategoryId).ToList();

            var products = new List<Product>();

            if (productCategoryIds.Count > 0)
            {
                IList<int> productIds;
                products = _productService.SearchProducts(productCategoryIds[0], 0, null, null, null, 0, null, false,
                    _workContext.WorkingLanguage.Id, null, ProductSortingEnum.Position, 0, int.MaxValue,
                    false, out productIds).ToList();
            }

            var currentProduct = _productService.GetProductById(productId);
            // Takes the page's own product out of the list. List.Remove matches through Product's
            // Equals, and does nothing when the product is null or not found.
            products.Remove(currentProduct);

            return products;
        }

        private IEnumerable<Product> GetBestSellersProducts()
        {
            List<Product> products = new List<Product>();
            // Asks the report for _numberOfItems rows. Because the rows are per variant, several
            // variants of one product collapse into one entry. For example, 5 rows where 2
            // variants share a product give 4 products.
            var reports = _orderReportService.BestSellersReport(null, null, null, null, null, this._numberOfItems, 1, false);

            foreach (var report in reports)
            {
                var productVariant = _productService.GetProductVariantById(report.ProductVariantId);
                if (productVariant != null)
                {
                    var product = productVariant.Product;
                    // The Any check on Id keeps the first occurrence of each product and preserves
                    // the report's order.
                    if (product != null && !products.Any(p => p.Id == product.Id))
                    {
                        products.Add(product);
                    }
                }
            }

            return products;
        }

        private IEnumerable<Product> GetManufacturerFeaturedProducts(int manufacturerId)
        {
            // Unlike the category source, this one returns nothing when the catalog setting
            // IgnoreFeaturedProducts is on. Otherwise it also requires at least one featured
            // product before searching by manufacturer, as the second SearchProducts argument.
            if (!this._catalogSettings.IgnoreFeaturedProducts && _manufacturerService.GetTotalNumberOfFeaturedProducts(manufacturerId) > 0)
            {
                IList<int> productIds;
                return _productService.SearchProducts(0, manufacturerId, true, null, null, 0, null, false,
                    _workContext.WorkingLanguage.Id, null, ProductSortingEnum.Position, 0, int.MaxValue, false,
                    out productIds);
            }
            else
            {
                return new List<Product>();
            }
        }

        /// <summary>
        /// Walks all manufacturers in service order and stops at index _numberOfItems. For example,
        /// a count of 3 with 10 manufacturers keeps indices 0 to 2, and a count of 0 returns an
        /// empty list.
        /// </summary>
        private IEnumerable<ManufacturerModel> GetManufacturers()
        {
            var modelList = new List<ManufacturerModel>();
            var manufacturers = this._manufacturerService.GetAllManufacturers();
            for (int i = 0; i < manufacturers.Count; i++)
            {
                if (i == this._numberOfItems)
                {
                    break;
                }

                var modelMan = manufacturers[i].ToModel();

                int pictureSize = 0;

                if (this._jCarouselImageSize > 0)
                {
                    pictureSize = this._jCarouselImageSize;
                }
                else
                {
                    // Without a carousel size, manufacturer pictures use the thumbnail size from
                    // _mediaSetting.
                    pictureSize = _mediaSetting.ManufacturerThumbPictureSize;
                }

                // The key includes the manufacturer id, picture size, language and
                // secure-connection flag. A cached picture is therefore reused only when the same
                // manufacturer, size, language and scheme are requested again.
                string cacheKey = string.Format("nop.pres.manufacturer.picture-{0}-{1}-{2}-{3}-{4}",
                   manufacturers[i].Id, pictureSize, true, _workContext.WorkingLanguage.Id,
                    _webHelper.IsCurrentConnectionSecured());

                // The factory runs only on a cache miss. It builds the full-size and sized URLs
                // and formats localized title and alt-text resources with the manufacturer name.
                modelMan.PictureModel = _cacheManager.Get(cacheKey, () =>
                {
                    return new PictureModel
                    {
                        FullSizeImageUrl = _pictureService.GetPictureUrl(manufacturers[i].PictureId),
                        ImageUrl = _pictureService.GetPictureUrl(manufacturers[i].PictureId, pictureSize),
                        Title = string.Format(_localizationService.GetResource("Media.Manufacturer.ImageLinkTitleFormat"),
                            modelMan.Name),
                        AlternateText = string.Format(_localizationService.GetResource("Media.Manufacturer.ImageAlternateTextFormat"),
                            modelMan.Name)
                    };
                });

                modelList.Add(modelMan);
            }

            return modelList;
        }

        /// <summary>
        /// Returns the categories that share a parent with the current category, excluding the
        /// category itself. With no category id, it uses the first category of the product, and
        /// with neither id, or a product without categories, it returns an empty list. For example,
        /// category 10 with parent 2, whose children are 10, 11 and 12, yields items 11 and 12.
        /// _numberOfItems is not applied.
        /// </summary>
        private IList<JCarouselItemModel> GetSiblingCategories(int productId = 0, int categoryId = 0)
        {
            if ((productId == 0) && (categoryId == 0))
            {
                return new List<JCarouselItemModel>();
            }

            if (categoryId == 0)
            {
                var productCategories = this._categoryService.GetProductCategoriesByProductId(productId);

                var productCategory = productCategories.FirstOrDefault();

                if (productCategory == null)
                {
                    return new List<JCarouselItemModel>();
                }

                categoryId = productCategory.CategoryId;
            }

            // Loads the current category to read its ParentCategoryId, then lists every category
            // under that parent, which includes the current one.
            var subCategories = this._categoryService.GetAllCategoriesByParentCategoryId(_categoryService.GetCategoryById(categoryId).ParentCategoryId);

            // Removes the current category, so only its siblings remain in sendedItems.
            var sendedItems = subCategories.Where(x => x.Id != categoryId);

            // The selector is deferred and runs only when ToList materialises the result at the
            // end of the method.
            var jCarouselItems = sendedItems.Select(x =>
            {
                string subCatName = x.GetLocalized(y => y.Name);

                var jCarouselItem = new JCarouselItemModel
                {
                    Id = x.Id,
                    Name = subCatName,
                    SeName = x.GetSeName()
                };

                // Starts from the category thumbnail size in _mediaSettings and switches to the
                // carousel size when one is set.
                int pictureSize = _mediaSettings.CategoryThumbPictureSize;
                if (this._jCarouselImageSize != 0)
                {
                    pictureSize = _jCarouselImageSize;
                }

                // Same key shape as the manufacturer key, but with the category prefix, so
                // category and manufacturer pictures with equal ids do not share cache entries.
                string cacheKey = string.Format("nop.pres.category.picture-{0}-{1}-{2}-{3}-{4}",
                               x.Id,
                               pictureSize,
                               true, _workContext.WorkingLanguage.Id, _webHelper.IsCurrentConnectionSecured());

                // On a cache miss, builds the picture URLs and formats the localized title and alt
                // text with the localized category name already computed for the item.
                jCarouselItem.PictureModel = _cacheManager.Get(cacheKey, () =>
                {
                    return new PictureModel
                               {
                                   FullSizeImageUrl = _pictureService.GetPictureUrl(x.PictureId),
                                   ImageUrl = _pictureService.GetPictureUrl(x.PictureId, pictureSize),
                                   Title =
                                       string.Format(
                                           _localizationService.GetResource("Media.Category.ImageLinkTitleFormat"),
                                           subCatName),
                                   AlternateText =
                                       string.Format(
                                           _localizationService.GetResource(
                                               "Media.Category.ImageAlternateTextFormat"), subCatName)
                               };
                });

                return jCarouselItem;
            });

            // Materialises the deferred selection so the picture lookups and cache calls happen
            // here, once per sibling.
            return jCarouselItems.ToList();
        }

        #endregion
    }
}
