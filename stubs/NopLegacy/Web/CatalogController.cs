// Stand-in for the older host platform: the store's catalog controller (category and manufacturer
// pages, a product's specifications, the product reviews model its subclasses prepare), the
// public models of reviews, specifications and topics and the topic's model mapping.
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
using Nop.Core.Domain.Topics;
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
using Nop.Web.Models.Catalog;

namespace Nop.Web.Models.Catalog
{
    public class ProductReviewsModel
    {
        public ProductReviewsModel()
        {
            Items = new List<ProductReviewModel>();
            AddProductReview = new AddProductReviewModel();
        }

        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductSeName { get; set; }
        public IList<ProductReviewModel> Items { get; set; }
        public AddProductReviewModel AddProductReview { get; set; }
    }

    public class ProductReviewModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string ReviewText { get; set; }
        public int Rating { get; set; }
        public string WrittenOnStr { get; set; }
    }

    public class AddProductReviewModel
    {
        public string Title { get; set; }
        public string ReviewText { get; set; }
        public int Rating { get; set; }
        public bool SuccessfullyAdded { get; set; }
        public string Result { get; set; }
    }

    public class ProductSpecificationModel
    {
        public string SpecificationAttributeName { get; set; }
        public string SpecificationAttributeOption { get; set; }
    }
}

namespace Nop.Web.Models.Topics
{
    public class TopicModel
    {
        public int Id { get; set; }
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}

namespace Nop.Web.Extensions
{
    using Nop.Web.Models.Topics;

    public static class MappingExtensions
    {
        /// <summary>
        /// The topic with its title and body in the working language.
        /// </summary>
        public static TopicModel ToModel(this Topic entity)
        {
            return new TopicModel
            {
                Id = entity.Id,
                SystemName = entity.SystemName,
                Title = entity.GetLocalized(x => x.Title),
                Body = entity.GetLocalized(x => x.Body)
            };
        }
    }
}

namespace Nop.Web.Controllers
{
    public class PageModel<T>
    {
        public T Entity { get; set; }
        public IList<Category> SubCategories { get; set; }
        public IList<Product> Products { get; set; }
    }

    public partial class CatalogController : BaseNopController
    {
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly ICustomerContentService _customerContentService;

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
            _workContext = workContext;
            _specificationAttributeService = specificationAttributeService;
            _customerContentService = customerContentService;
        }

        private IList<Product> Products(int categoryId, int manufacturerId)
        {
            IList<int> filterableSpecificationAttributeOptionIds;
            return _productService.SearchProducts(categoryId, manufacturerId, null, null, null, 0, null, false, _workContext.WorkingLanguage.Id,
                new List<int>(), ProductSortingEnum.Position, 0, int.MaxValue, false, out filterableSpecificationAttributeOptionIds);
        }

        public ActionResult Category(int categoryId)
        {
            var category = _categoryService.GetCategoryById(categoryId);
            if (category == null || !category.Published || category.Deleted)
                return HttpNotFound();
            return View(new PageModel<Category>
            {
                Entity = category,
                SubCategories = _categoryService.GetAllCategoriesByParentCategoryId(categoryId),
                Products = Products(categoryId, 0)
            });
        }

        public ActionResult Manufacturer(int manufacturerId)
        {
            var manufacturer = _manufacturerService.GetManufacturerById(manufacturerId);
            if (manufacturer == null || !manufacturer.Published || manufacturer.Deleted)
                return HttpNotFound();
            return View(new PageModel<Manufacturer> { Entity = manufacturer, Products = Products(0, manufacturerId) });
        }

        /// <summary>
        /// The names and values of the product's specification attributes shown on its page.
        /// </summary>
        [ChildActionOnly]
        public ActionResult ProductSpecifications(int productId)
        {
            var model = new List<ProductSpecificationModel>();
            foreach (var attribute in _specificationAttributeService.GetProductSpecificationAttributesByProductId(productId))
            {
                var option = _specificationAttributeService.GetSpecificationAttributeOptionById(attribute.SpecificationAttributeOptionId);
                var specification = option == null ? null : _specificationAttributeService.GetSpecificationAttributeById(option.SpecificationAttributeId);
                if (specification != null)
                    model.Add(new ProductSpecificationModel { SpecificationAttributeName = specification.Name, SpecificationAttributeOption = option.Name });
            }
            return PartialView(model);
        }

        /// <summary>
        /// The product's name and slug and its approved reviews, the oldest first.
        /// </summary>
        [NonAction]
        protected void PrepareProductReviewsModel(ProductReviewsModel model, Product product)
        {
            model.ProductId = product.Id;
            model.ProductName = product.GetLocalized(x => x.Name);
            model.ProductSeName = product.GetSeName();
            model.Items = _customerContentService.GetAllProductReviews(product.Id, true)
                .Select(r => new ProductReviewModel { Id = r.Id, Title = r.Title, ReviewText = r.ReviewText, Rating = r.Rating, WrittenOnStr = r.CreatedOnUtc.ToString("yyyy-MM-dd HH:mm") })
                .ToList();
        }
    }
}
