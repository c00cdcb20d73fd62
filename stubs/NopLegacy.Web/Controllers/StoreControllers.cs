// Stand-in for the older host's web application: the store pages (home, product, cart; the
// category and manufacturer pages are the library's catalog controller) and the widgets of a zone.
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Cms;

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
