// Stand-in for the host platform: the store's pages. Each page prepares its model, publishes it to
// the consumers, and its view renders the widget zones of the page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Topics;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Orders;
using Nop.Services.Seo;
using Nop.Services.Topics;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Media;

namespace Nop.Web.Controllers
{
    public class HomeController : BasePublicController
    {
        private readonly IRepository<Product> _productRepository;
        private readonly IEventPublisher _eventPublisher;
        private readonly Nop.Web.Factories.IProductModelFactory _productModelFactory;

        public HomeController(IRepository<Product> productRepository, IEventPublisher eventPublisher, Nop.Web.Factories.IProductModelFactory productModelFactory)
        {
            _productRepository = productRepository;
            _eventPublisher = eventPublisher;
            _productModelFactory = productModelFactory;
        }

        public async Task<IActionResult> Index()
        {
            var products = _productRepository.Table.Where(p => p.ShowOnHomepage && p.Published && !p.Deleted).OrderBy(p => p.DisplayOrder).ToList();
            var models = (await _productModelFactory.PrepareProductOverviewModelsAsync(products)).ToList();
            await _eventPublisher.PublishAsync(new ModelPreparedEvent<IEnumerable<BaseNopModel>>(models));
            return View(models);
        }
    }

    public class CatalogController : BasePublicController
    {
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly ICategoryService _categoryService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IEventPublisher _eventPublisher;
        private readonly Nop.Web.Factories.IProductModelFactory _productModelFactory;

        public CatalogController(IRepository<Product> productRepository, IRepository<ProductCategory> productCategoryRepository,
            IRepository<ProductManufacturer> productManufacturerRepository, IRepository<Manufacturer> manufacturerRepository,
            ICategoryService categoryService, IUrlRecordService urlRecordService, IEventPublisher eventPublisher, Nop.Web.Factories.IProductModelFactory productModelFactory)
        {
            _productRepository = productRepository;
            _productCategoryRepository = productCategoryRepository;
            _productManufacturerRepository = productManufacturerRepository;
            _manufacturerRepository = manufacturerRepository;
            _categoryService = categoryService;
            _urlRecordService = urlRecordService;
            _eventPublisher = eventPublisher;
            _productModelFactory = productModelFactory;
        }

        public async Task<IActionResult> Category(int categoryId)
        {
            var category = await _categoryService.GetCategoryByIdAsync(categoryId);
            // Only the published and deleted flags are checked, unlike the host platform, which
            // also checks ACL and store mapping; all products come on one page, with no paging or
            // filtering.
            if (category == null || category.Deleted || !category.Published)
                return NotFound();
            var products = (from pc in _productCategoryRepository.Table
                            join p in _productRepository.Table on pc.ProductId equals p.Id
                            where pc.CategoryId == categoryId && p.Published && !p.Deleted
                            orderby pc.DisplayOrder, p.DisplayOrder
                            select p).ToList();
            var model = new CategoryModel
            {
                Id = category.Id,
                Name = category.Name,
                Description = category.Description,
                SeName = await _urlRecordService.GetSeNameAsync(category),
                CatalogProductsModel = new CatalogProductsModel { Products = (await _productModelFactory.PrepareProductOverviewModelsAsync(products)).ToList() }
            };
            await _eventPublisher.PublishAsync(new ModelPreparedEvent<BaseNopModel>(model));
            return View(model);
        }

        public async Task<IActionResult> Search(string q)
        {
            // Only the name is searched and no minimum term length applies, unlike the host
            // platform, which returns no products for terms shorter than the catalog setting.
            var products = string.IsNullOrWhiteSpace(q) ? new List<Product>() :
                _productRepository.Table.Where(p => p.Published && !p.Deleted && p.Name.Contains(q)).OrderBy(p => p.DisplayOrder).ToList();
            var model = new SearchModel
            {
                q = q,
                CatalogProductsModel = new CatalogProductsModel { Products = (await _productModelFactory.PrepareProductOverviewModelsAsync(products)).ToList() }
            };
            await _eventPublisher.PublishAsync(new ModelPreparedEvent<BaseNopModel>(model));
            return View(model);
        }

        public async Task<IActionResult> Manufacturer(int manufacturerId)
        {
            // No ACL or store mapping is checked, unlike the host platform.
            var manufacturer = _manufacturerRepository.Table.FirstOrDefault(m => m.Id == manufacturerId && m.Published && !m.Deleted);
            if (manufacturer == null)
                return NotFound();
            var products = (from pm in _productManufacturerRepository.Table
                            join p in _productRepository.Table on pm.ProductId equals p.Id
                            where pm.ManufacturerId == manufacturerId && p.Published && !p.Deleted
                            orderby pm.DisplayOrder, p.DisplayOrder
                            select p).ToList();
            var model = new ManufacturerModel
            {
                Id = manufacturer.Id,
                Name = manufacturer.Name,
                Description = manufacturer.Description,
                SeName = await _urlRecordService.GetSeNameAsync(manufacturer),
                CatalogProductsModel = new CatalogProductsModel { Products = (await _productModelFactory.PrepareProductOverviewModelsAsync(products)).ToList() }
            };
            await _eventPublisher.PublishAsync(new ModelPreparedEvent<BaseNopModel>(model.CatalogProductsModel));
            return View(model);
        }
    }

    public class ProductController : BasePublicController
    {
        private readonly IProductService _productService;
        private readonly IPictureService _pictureService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IEventPublisher _eventPublisher;
        private readonly MediaSettings _mediaSettings;

        private readonly IRecentlyViewedProductsService _recentlyViewedProductsService;

        public ProductController(IProductService productService, IPictureService pictureService, IUrlRecordService urlRecordService, IEventPublisher eventPublisher, MediaSettings mediaSettings,
            IRecentlyViewedProductsService recentlyViewedProductsService)
        {
            _recentlyViewedProductsService = recentlyViewedProductsService;
            _productService = productService;
            _pictureService = pictureService;
            _urlRecordService = urlRecordService;
            _eventPublisher = eventPublisher;
            _mediaSettings = mediaSettings;
        }

        public async Task<IActionResult> ProductDetails(int productId)
        {
            var product = await _productService.GetProductByIdAsync(productId);
            // Unpublished products give not found even to admins, and ACL, store mapping and
            // availability dates are not checked, unlike the host platform.
            if (product == null || product.Deleted || !product.Published)
                return NotFound();
            var model = new ProductDetailsModel
            {
                Id = product.Id,
                Name = product.Name,
                ShortDescription = product.ShortDescription,
                FullDescription = product.FullDescription,
                SeName = await _urlRecordService.GetSeNameAsync(product)
            };
            foreach (var picture in await _pictureService.GetPicturesByProductIdAsync(product.Id))
            {
                model.PictureModels.Add(new PictureModel
                {
                    ImageUrl = (await _pictureService.GetPictureUrlAsync(picture, _mediaSettings.ProductDetailsPictureSize)).Url,
                    ThumbImageUrl = (await _pictureService.GetPictureUrlAsync(picture, _mediaSettings.ProductThumbPictureSizeOnProductDetailsPage)).Url,
                    FullSizeImageUrl = (await _pictureService.GetPictureUrlAsync(picture)).Url,
                    Title = product.Name,
                    AlternateText = product.Name
                });
            }
            model.DefaultPictureModel = model.PictureModels.FirstOrDefault() ?? new PictureModel
            {
                ImageUrl = await _pictureService.GetDefaultPictureUrlAsync(_mediaSettings.ProductDetailsPictureSize),
                FullSizeImageUrl = await _pictureService.GetDefaultPictureUrlAsync()
            };
            await _recentlyViewedProductsService.AddProductToRecentlyViewedListAsync(product.Id);
            await _eventPublisher.PublishAsync(new ModelPreparedEvent<BaseNopModel>(model));
            return View(model);
        }
    }

    public class CheckoutController : BasePublicController
    {
        public IActionResult Index() => View();

        /// <summary>
        /// Any order id is shown, unlike the host platform, which sends an order that is missing,
        /// deleted or another customer's to the home page.
        /// </summary>
        public async Task<IActionResult> Completed(int orderId, [FromServices] IOrderService orderService) =>
            await orderService.GetOrderByIdAsync(orderId) is Order order ? View(order) : NotFound();
    }

    public class TopicController : BasePublicController
    {
        private readonly ITopicService _topicService;

        public TopicController(ITopicService topicService) => _topicService = topicService;

        public async Task<IActionResult> TopicDetails(string systemName)
        {
            var topic = await _topicService.GetTopicBySystemNameAsync(systemName);
            return topic == null ? NotFound() : View(topic);
        }
    }

    public class PictureController : Controller
    {
        private readonly IPictureService _pictureService;

        public PictureController(IPictureService pictureService) => _pictureService = pictureService;

        /// <summary>Serves "0000012_name_size.ext": the picture with id 12; "default-image_size.png": the blank placeholder.</summary>
        public async Task<IActionResult> Thumb(string fileName)
        {
            if (fileName.StartsWith("default-image", StringComparison.Ordinal))
                return File("~/images/default-image.png", "image/png");
            if (!int.TryParse(fileName.Split('_', '.')[0], out var pictureId))
                return NotFound();
            // The size in the name is ignored and the stored binary is sent as is, unlike the host
            // platform, which serves a copy resized to that size.
            var picture = await _pictureService.GetPictureByIdAsync(pictureId);
            var binary = await _pictureService.GetPictureBinaryByPictureIdAsync(pictureId);
            return picture == null || binary == null ? NotFound() : File(binary.BinaryData, picture.MimeType);
        }
    }
}
