// Stand-in for the older host's web application: the store pages (home, category, manufacturer,
// product, cart) and the widgets of a zone; a product added to the cart (of the current customer) or
// to the compare list.
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Services.Catalog;
using Nop.Services.Cms;
using Nop.Services.Seo;

namespace Nop.Web.Controllers
{
    public class PageModel<T>
    {
        public T Entity { get; set; }
        public IList<Category> SubCategories { get; set; }
        public IList<Product> Products { get; set; }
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
                Products = _productRepository.Table.Where(p => p.ShowOnHomePage && p.Published && !p.Deleted).ToList()
            });
        }
    }

    public class CatalogController : BaseNopController
    {
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly ICompareProductsService _compareProductsService;

        public CatalogController(ICategoryService categoryService, IManufacturerService manufacturerService, IRepository<Product> productRepository,
            IRepository<ProductCategory> productCategoryRepository, IRepository<ProductManufacturer> productManufacturerRepository,
            ICompareProductsService compareProductsService)
        {
            _compareProductsService = compareProductsService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _productRepository = productRepository;
            _productCategoryRepository = productCategoryRepository;
            _productManufacturerRepository = productManufacturerRepository;
        }

        private IList<Product> Products(IEnumerable<int> productIds)
        {
            var ids = productIds.ToList();
            return _productRepository.Table.Where(p => ids.Contains(p.Id) && p.Published && !p.Deleted).ToList();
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
                Products = Products(_productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).OrderBy(pc => pc.DisplayOrder).Select(pc => pc.ProductId))
            });
        }

        public ActionResult Manufacturer(int manufacturerId)
        {
            var manufacturer = _manufacturerService.GetManufacturerById(manufacturerId);
            if (manufacturer == null || !manufacturer.Published || manufacturer.Deleted)
                return HttpNotFound();
            return View(new PageModel<Manufacturer>
            {
                Entity = manufacturer,
                Products = Products(_productManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId).OrderBy(pm => pm.DisplayOrder).Select(pm => pm.ProductId))
            });
        }

        [HttpPost]
        public ActionResult AddProductToCompareList(int productId)
        {
            var product = _productRepository.GetById(productId);
            if (product == null || !product.Published || product.Deleted)
                return HttpNotFound();
            _compareProductsService.AddProductToCompareList(productId);
            return RedirectToRoute("Product", new { SeName = product.GetSeName() });
        }
    }

    public class ProductController : BaseNopController
    {
        private readonly IProductService _productService;

        public ProductController(IProductService productService)
        {
            _productService = productService;
        }

        public ActionResult ProductDetails(int productId)
        {
            var product = _productService.GetProductById(productId);
            if (product == null || !product.Published || product.Deleted)
                return HttpNotFound();
            ViewData["Variants"] = _productService.GetProductVariantsByProductId(productId);
            return View(product);
        }
    }

    public class ShoppingCartController : BaseNopController
    {
        private readonly IWorkContext _workContext;
        private readonly IRepository<ShoppingCartItem> _shoppingCartItemRepository;

        public ShoppingCartController(IWorkContext workContext, IRepository<ShoppingCartItem> shoppingCartItemRepository)
        {
            _workContext = workContext;
            _shoppingCartItemRepository = shoppingCartItemRepository;
        }

        private IList<ShoppingCartItem> CartItems()
        {
            return _workContext.CurrentCustomer.ShoppingCartItems.Where(i => i.ShoppingCartType == ShoppingCartType.ShoppingCart).ToList();
        }

        public ActionResult Cart()
        {
            return View(CartItems());
        }

        /// <summary>
        /// A variant already in the cart gets the quantity added to its line.
        /// </summary>
        [HttpPost]
        public ActionResult AddProductToCart(int productVariantId, int quantity = 1)
        {
            var item = CartItems().FirstOrDefault(i => i.ProductVariantId == productVariantId);
            if (item == null)
            {
                _shoppingCartItemRepository.Insert(new ShoppingCartItem
                {
                    CustomerId = _workContext.CurrentCustomer.Id, ProductVariantId = productVariantId, ShoppingCartType = ShoppingCartType.ShoppingCart, Quantity = quantity
                });
            }
            else
            {
                item.Quantity += quantity;
                _shoppingCartItemRepository.Update(item);
            }
            return RedirectToRoute("ShoppingCart");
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
