// Stand-in for the older host's web application: the store pages (home, category, manufacturer,
// product, cart) and the widgets of a zone.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Cms;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;

namespace Nop.Web.Controllers
{
    public class PageModel<T>
    {
        public T Entity { get; set; }
        public IList<Category> SubCategories { get; set; }
        public IList<ProductOverviewModel> Products { get; set; }
    }

    public class HomeController : BaseNopController
    {
        private readonly ICategoryService _categoryService;
        private readonly IRepository<Product> _productRepository;

        public HomeController(ICategoryService categoryService, IRepository<Product> productRepository)
        {
            _categoryService = categoryService;
            _productRepository = productRepository;
        }

        public ActionResult Index()
        {
            return View(new PageModel<object>
            {
                SubCategories = _categoryService.GetAllCategoriesByParentCategoryId(0).Where(c => c.ShowOnHomePage).ToList(),
                Products = _productRepository.Table.Where(p => p.ShowOnHomePage && p.Published && !p.Deleted).ToList().Select(CatalogController.PrepareProductOverviewModel).ToList()
            });
        }
    }

    /// <summary>
    /// The category, manufacturer and product pages; each page's model carries the entity's meta
    /// data, which the layout renders.
    /// </summary>
    public class CatalogController : BaseNopController
    {
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;

        public CatalogController(ICategoryService categoryService, IManufacturerService manufacturerService, IProductService productService, IRepository<Product> productRepository,
            IRepository<ProductCategory> productCategoryRepository, IRepository<ProductManufacturer> productManufacturerRepository)
        {
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _productService = productService;
            _productRepository = productRepository;
            _productCategoryRepository = productCategoryRepository;
            _productManufacturerRepository = productManufacturerRepository;
        }

        public static ProductOverviewModel PrepareProductOverviewModel(Product product)
        {
            return new ProductOverviewModel { Id = product.Id, Name = product.Name, ShortDescription = product.ShortDescription, SeName = product.GetSeName() };
        }

        private IList<ProductOverviewModel> Products(IEnumerable<int> productIds)
        {
            var ids = productIds.ToList();
            return _productRepository.Table.Where(p => ids.Contains(p.Id) && p.Published && !p.Deleted).ToList()
                .OrderBy(p => ids.IndexOf(p.Id)).Select(PrepareProductOverviewModel).ToList();
        }

        public ActionResult Category(int categoryId)
        {
            var category = _categoryService.GetCategoryById(categoryId);
            if (category == null || !category.Published || category.Deleted)
                return HttpNotFound();
            ViewData["SubCategories"] = _categoryService.GetAllCategoriesByParentCategoryId(categoryId);
            return View(new CategoryModel
            {
                Id = category.Id, Name = category.Name, Description = category.Description, SeName = category.GetSeName(),
                MetaTitle = category.MetaTitle, MetaDescription = category.MetaDescription, MetaKeywords = category.MetaKeywords,
                Products = Products(_productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).OrderBy(pc => pc.DisplayOrder).Select(pc => pc.ProductId))
            });
        }

        public ActionResult Manufacturer(int manufacturerId)
        {
            var manufacturer = _manufacturerService.GetManufacturerById(manufacturerId);
            if (manufacturer == null || !manufacturer.Published || manufacturer.Deleted)
                return HttpNotFound();
            return View(new ManufacturerModel
            {
                Id = manufacturer.Id, Name = manufacturer.Name, Description = manufacturer.Description, SeName = manufacturer.GetSeName(),
                MetaTitle = manufacturer.MetaTitle, MetaDescription = manufacturer.MetaDescription, MetaKeywords = manufacturer.MetaKeywords,
                Products = Products(_productManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId).OrderBy(pm => pm.DisplayOrder).Select(pm => pm.ProductId))
            });
        }

        public ActionResult Product(int productId)
        {
            var product = _productService.GetProductById(productId);
            if (product == null || !product.Published || product.Deleted)
                return HttpNotFound();
            var model = new ProductDetailsModel
            {
                Id = product.Id, Name = product.Name, ShortDescription = product.ShortDescription, FullDescription = product.FullDescription, SeName = product.GetSeName(),
                MetaTitle = product.MetaTitle, MetaDescription = product.MetaDescription, MetaKeywords = product.MetaKeywords
            };
            foreach (var variant in _productService.GetProductVariantsByProductId(productId))
                model.ProductVariantModels.Add(new ProductDetailsModel.ProductVariantModel
                {
                    Id = variant.Id, Name = variant.Name, Sku = variant.Sku,
                    ProductVariantPrice = new ProductDetailsModel.ProductVariantModel.ProductVariantPriceModel { Price = variant.Price.ToString("0.00", CultureInfo.InvariantCulture) }
                });
            return View(model);
        }
    }

    public class ShoppingCartController : BaseNopController
    {
        public ActionResult Cart()
        {
            return View();
        }
    }

    public class WidgetRouteModel
    {
        public string ActionName { get; set; }
        public string ControllerName { get; set; }
        public RouteValueDictionary RouteValues { get; set; }
    }

    public class WidgetController : BaseNopController
    {
        private readonly IWidgetService _widgetService;

        public WidgetController(IWidgetService widgetService)
        {
            _widgetService = widgetService;
        }

        /// <summary>
        /// The display routes of the active widgets of the zone.
        /// </summary>
        [ChildActionOnly]
        public ActionResult WidgetsByZone(string widgetZone)
        {
            var model = new List<WidgetRouteModel>();
            foreach (var widget in _widgetService.LoadActiveWidgetsByWidgetZone(widgetZone))
            {
                string actionName, controllerName;
                RouteValueDictionary routeValues;
                widget.GetDisplayWidgetRoute(widgetZone, out actionName, out controllerName, out routeValues);
                model.Add(new WidgetRouteModel { ActionName = actionName, ControllerName = controllerName, RouteValues = routeValues });
            }
            return PartialView(model);
        }
    }
}
