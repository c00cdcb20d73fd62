/*
 * Serves a product page's tab area as partial views. ProductTabs builds the ordered tab headers
 * for one product by merging tabs assigned to the product, to each of its categories and to each
 * of its manufacturers. Other actions render one tab's body, the specifications block, the reviews
 * form and list, and a topic's body. Review posting validates the input, stores the review,
 * refreshes the product's review totals, can notify the store owner, and returns the same reviews
 * partial rebuilt. The class inherits the catalog controller, so PrepareProductReviewsModel and
 * the base dependencies come from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Common;
using Nop.Services.Helpers;
using Nop.Services.Logging;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Tax;
using Nop.Web.Controllers;
using Nop.Web.Extensions;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.UI.Captcha;
using Nop.Web.Framework.Controllers;
using Nop.Core.Domain;
using Nop.Services.Topics;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Plugins.NopQuickTabs.Services;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;
using ObneRia.Nop.Plugins.NopQuickTabs.ModelMapping;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Framework.Theme;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Controllers
{
    /// <summary>
    /// Derives from the storefront catalog controller so the review actions can reuse its
    /// PrepareProductReviewsModel helper and its partial view rendering.
    /// </summary>
    public class ProductTabController : CatalogController
    {
        #region Ctor

        /// <summary>
        /// These fields keep this controller's own references to the injected services and
        /// settings. The same instances are also handed to the base constructor.
        /// </summary>
        private readonly ITabService _tabService;
        private readonly TabSettings _tabSettings;
        private readonly IProductService _productService;
        private readonly ITopicService _topicService;
        private readonly IWorkContext _workContext;
        private readonly CatalogSettings _catalogSettings;
        private readonly ILocalizationService _localizationService;
        private readonly IWebHelper _webHelper;
        private readonly ICustomerContentService _customerContentService;
        private readonly IWorkflowMessageService _workflowMessageService;
        private readonly LocalizationSettings _localizationSettings;
        /// <summary>
        /// Forwards the full catalog dependency set to the base constructor in the order the base
        /// expects. Only tabService, tabSettings and topicService are extra to this controller.
        /// </summary>
        public ProductTabController(ICategoryService categoryService, IManufacturerService manufacturerService,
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
            CaptchaSettings captchaSettings, ICacheManager cacheManager,
            ITabService tabService,
            TabSettings tabSettings,
            ITopicService topicService)
            : base(categoryService, manufacturerService, productService, productTemplateService,
                categoryTemplateService, manufacturerTemplateService, productAttributeService, productAttributeParser,
                workContext, taxService, currencyService, pictureService, localizationService, priceCalculationService,
                priceFormatter, webHelper, specificationAttributeService,
                customerContentService, dateTimeHelper,
                shoppingCartService, recentlyViewedProductsService, compareProductsService,
                workflowMessageService, productTagService, orderReportService,
                genericAttributeService, 
                backInStockSubscriptionService, permissionService, 
                downloadService, customerActivityService,
                mediaSettings, catalogSettings, shoppingCartSettings, storeInformationSettings, localizationSettings, customerSettings,
                captchaSettings,  cacheManager)
        {
            // Stores only the dependencies the actions below use; the rest of the constructor
            // parameters go to the base class alone.
            this._tabService = tabService;
            this._tabSettings = tabSettings;
            this._productService = productService;
            this._topicService = topicService;
            this._workContext = workContext;
            this._catalogSettings = catalogSettings;
            this._localizationService = localizationService;
            this._webHelper = webHelper;
            this._customerContentService = customerContentService;
            this._workflowMessageService = workflowMessageService;
            this._localizationSettings = localizationSettings;
        }

        #endregion
        #region Public actions

        /// <summary>
        /// Merges tab ids in priority order: tabs assigned to the product itself, then category
        /// tabs, then manufacturer tabs. A tab already in the list keeps its first display order.
        /// Example: product tab 5 with order 3, and category tabs 5 with order 1 and 7 with order
        /// 2, give 5:3 and 7:2, so the tabs come out as 7 then 5.
        /// </summary>
        public ActionResult ProductTabs(int productId)
        {
            var tabsModel = new TabUIModel();

            var product = this._productService.GetProductById(productId);
            tabsModel.ProductId = productId;
            // The product's localized full description goes into the model alongside the tab list.
            tabsModel.Description = product.GetLocalized(p => p.FullDescription);

            var productTabs = this._tabService.GetAllProductTabsByProductId(productId);
            // This projection has the same property names and types as the category and
            // manufacturer projections below. That makes all three the same anonymous type, so
            // items from them can be added to this list.
            var tabIdsAndDisplayOrders = productTabs
                                            .Select(pt => new { pt.TabId, pt.DisplayOrder })
                                            .ToList();

            // Union removes duplicates only as CategoryTab equality defines them. The TabId check
            // further down is what stops one tab from appearing twice.
            var filteredCategoriesByDisplayOrder = new List<CategoryTab>();
            foreach (var productCategory in product.ProductCategories)
            {
                var categoryTabs = this._tabService.GetAllCategoryTabsByCategoryId(productCategory.CategoryId);
                filteredCategoriesByDisplayOrder = filteredCategoriesByDisplayOrder.Union(categoryTabs).ToList();
            }

            var joined = filteredCategoriesByDisplayOrder
                            .Select(pt => new { pt.TabId, pt.DisplayOrder });
            foreach (var item in joined)
            {
                // FirstOrDefault returns null when no entry has this TabId, and only then is the
                // category tab added. A tab the product already has keeps the product's display
                // order.
                var existantItem = tabIdsAndDisplayOrders.FirstOrDefault(x => x.TabId == item.TabId);
                if (existantItem == null)
                {
                    tabIdsAndDisplayOrders.Add(item);
                }
            }

            // Manufacturer tabs are gathered the same way and come last in priority, so they only
            // add tab ids that neither the product nor its categories supplied.
            var filteredManufacturesByDisplayOrder = new List<ManufacturerTab>();
            foreach (var productManufactures in product.ProductManufacturers)
            {
                var manufactureTabs = this._tabService.GetAllManufacturerTabsByManufacturerId(productManufactures.ManufacturerId);
                filteredManufacturesByDisplayOrder = filteredManufacturesByDisplayOrder.Union(manufactureTabs).ToList();
            }
            joined = filteredManufacturesByDisplayOrder
                .Select(pt => new { pt.TabId, pt.DisplayOrder });
            foreach (var item in joined)
            {
                var existantItem = tabIdsAndDisplayOrders.FirstOrDefault(x => x.TabId == item.TabId);
                if (existantItem == null)
                {
                    tabIdsAndDisplayOrders.Add(item);
                }
            }

            // OrderBy is a stable sort. Tabs with equal DisplayOrder stay in insertion order:
            // product tabs first, then category tabs, then manufacturer tabs.
            tabIdsAndDisplayOrders = tabIdsAndDisplayOrders.OrderBy(pt => pt.DisplayOrder).ToList();
            foreach (var tabIdAndDisplayOrder in tabIdsAndDisplayOrders)
            {
                // Each tab is looked up by id to get its localized name and description for the
                // header model.
                var tab = this._tabService.GetTabById(tabIdAndDisplayOrder.TabId);

                var model = new TabModel()
                {
                    DisplayName = tab.GetLocalized(t => t.DisplayName),
                    Description = tab.GetLocalized(t => t.Description),
                    Id = tab.Id,
                };

                tabsModel.Tabs.Add(model);
            }
            // The plugin settings are mapped into the view model, and the theme is resolved from
            // the plugin's system name so the partial can style the tabs.
            tabsModel.Settings = this._tabSettings.ToModel();
            tabsModel.Settings.Theme = ThemeHelper.GetPluginTheme(Names.PluginSystemName);
            return PartialView(Names.ViewProductTabsProductTabsPartial, tabsModel);
        }

        /// <summary>
        /// Renders a single tab's body. Only the id and the localized description are filled in;
        /// the display name is left unset.
        /// </summary>
        public ActionResult ProductTab(int id)
        {
            var tab = this._tabService.GetTabById(id);
            var model = new TabModel();
            model.Id = id;
            model.Description = tab.GetLocalized(p => p.Description);

            return PartialView(Names.ViewProductTabsProductTabPartial, model);
        }

        /// <summary>
        /// Passes the product id through ViewBag only. The specifications partial gets no model
        /// object.
        /// </summary>
        public ActionResult ProductSpecificationsTab(int id)
        {
            ViewBag.productId = id;

            return base.PartialView(Names.ViewProductTabsProductSpecificationsPartial);
        }

        /// <summary>
        /// Returns empty content when the product is missing, deleted, unpublished or closed to
        /// reviews, so the tab shows nothing instead of a form.
        /// </summary>
        public ActionResult ProductReviewsTab(int id)
        {
            var productId = id;
            var product = this._productService.GetProductById(productId);
            if (product == null || product.Deleted || !product.Published || !product.AllowCustomerReviews)
                return Content("");

            var model = new ProductReviewsModel();
            // The base helper fills the model with the product's review data before the guest
            // check and the default rating are applied.
            PrepareProductReviewsModel(model, product);
            //only registered users can leave reviews
            if (this._workContext.CurrentCustomer.IsGuest() && !this._catalogSettings.AllowAnonymousUsersToReviewProduct)
                ModelState.AddModelError("", this._localizationService.GetResource("Reviews.OnlyRegisteredUsersCanWriteReviews"));
            //default value
            model.AddProductReview.Rating = this._catalogSettings.DefaultProductRatingValue;
            // If the current customer is a guest and anonymous reviews are turned off, the form is
            // still returned, but it carries a model error with the localized message for the view
            // to show.
            return PartialView(Names.ViewProductTabsProductReviewsPartial, model);
        }

        /// <summary>
        /// Handles the review form post under the ProductReviewsTabAddNew action name and answers
        /// with the reviews partial, not a redirect.
        /// </summary>
        [HttpPost, ActionName("ProductReviewsTabAddNew")]
        public ActionResult ProductReviewsTabAddNew(int id, ProductReviewsModel model)
        {
            var productId = id;
            var product = this._productService.GetProductById(productId);
            if (product == null || product.Deleted || !product.Published || !product.AllowCustomerReviews)
                return Content("");

            // ModelState is checked twice. The first check covers binding and validation of the
            // posted model. The second one also covers the guest rule added just before it.
            if (ModelState.IsValid)
            {
                //only registered users can leave reviews
                if (this._workContext.CurrentCustomer.IsGuest() && !this._catalogSettings.AllowAnonymousUsersToReviewProduct)
                    ModelState.AddModelError("", this._localizationService.GetResource("Reviews.OnlyRegisteredUsersCanWriteReviews"));
                if (ModelState.IsValid)
                {
                    var rating = model.AddProductReview.Rating;
                    // A rating outside 1..5 is replaced by the configured default. For example, 0
                    // or 6 becomes DefaultProductRatingValue, while 3 is kept.
                    if (rating < 1 || rating > 5)
                        rating = this._catalogSettings.DefaultProductRatingValue;
                    // A review is approved at once unless the settings require approval. The
                    // result message below depends on this flag.
                    var isApproved = !this._catalogSettings.ProductReviewsMustBeApproved;

                    //save review
                    var productReview = new ProductReview
                    {
                        ProductId = product.Id,
                        CustomerId = this._workContext.CurrentCustomer.Id,
                        IpAddress = this._webHelper.GetCurrentIpAddress(),
                        Title = model.AddProductReview.Title,
                        ReviewText = model.AddProductReview.ReviewText,
                        Rating = rating,
                        HelpfulYesTotal = 0,
                        HelpfulNoTotal = 0,
                        IsApproved = isApproved,
                        CreatedOnUtc = DateTime.UtcNow,
                        UpdatedOnUtc = DateTime.UtcNow,
                    };
                    // The review is stored before the totals are updated, so the recalculation can
                    // include it. The owner notification uses the admin's default language.
                    this._customerContentService.InsertCustomerContent(productReview);

                    //update product totals
                    this._productService.UpdateProductReviewTotals(product);

                    //notify store owner
                    if (this._catalogSettings.NotifyStoreOwnerAboutNewProductReviews)
                        this._workflowMessageService.SendProductReviewNotificationMessage(productReview, this._localizationSettings.DefaultAdminLanguageId);

                    // Rebuilds the model's review data from the product, then clears the title and
                    // text so the form comes back empty.
                    PrepareProductReviewsModel(model, product);
                    model.AddProductReview.Title = null;
                    model.AddProductReview.ReviewText = null;

                    // Sets the flag and result message the view uses to confirm the submission.
                    // The text depends on whether the review still needs approval.
                    model.AddProductReview.SuccessfullyAdded = true;
                    if (!isApproved)
                        model.AddProductReview.Result = this._localizationService.GetResource("Reviews.SeeAfterApproving");
                    else
                        model.AddProductReview.Result = this._localizationService.GetResource("Reviews.SuccessfullyAdded");

                    return PartialView(Names.ViewProductTabsProductReviewsPartial, model);
                }
            }

            //If we got this far, something failed, redisplay form
            PrepareProductReviewsModel(model, product);
            // On any validation failure, the model is re-prepared but keeps the posted title, text
            // and rating, so the user sees their input together with the errors.
            return PartialView(Names.ViewProductTabsProductReviewsPartial, model);
        }

        /// <summary>
        /// Looks up a topic by system name and writes its body straight to the response as content,
        /// without a view. It returns empty content when no topic matches.
        /// </summary>
        public ActionResult TopicBlock(string systemName)
        {
            var topic = this._topicService.GetTopicBySystemName(systemName);
            if (topic == null)
                return Content("");

            var model = topic.ToModel();

            return Content(model.Body);
        }
        #endregion
    }
}
