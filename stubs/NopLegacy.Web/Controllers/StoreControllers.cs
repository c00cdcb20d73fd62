// Stand-in for the older host's web application: the store pages (home, cart; the catalog's pages,
// the product's included, are the library's CatalogController), a product added to the cart (of the
// current customer), the pictures and the widgets of a zone.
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
            // The categories and products come in one model here, where the host's home action
            // returns a bare view whose child actions load each part.
            return View(new PageModel<object>
            {
                SubCategories = _categoryService.GetAllCategoriesByParentCategoryId(0).Where(c => c.ShowOnHomePage).ToList(),
                Products = _productRepository.Table.Where(p => p.ShowOnHomePage && p.Published && !p.Deleted).ToList()
            });
        }
    }

    public class ShoppingCartController : BaseNopController
    {
        private readonly IWorkContext _workContext;
        private readonly IRepository<ShoppingCartItem> _shoppingCartItemRepository;
        private readonly ShoppingCartSettings _shoppingCartSettings;

        public ShoppingCartController(IWorkContext workContext, IRepository<ShoppingCartItem> shoppingCartItemRepository, ShoppingCartSettings shoppingCartSettings)
        {
            _workContext = workContext;
            _shoppingCartItemRepository = shoppingCartItemRepository;
            _shoppingCartSettings = shoppingCartSettings;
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
        /// A variant already in the cart gets the quantity added to its line. Then to the cart when
        /// the store displays it after adding a product, else back to the page the form was sent from.
        /// </summary>
        [HttpPost]
        public ActionResult AddProductToCart(int productVariantId, int quantity = 1)
        {
            // Lines are written straight to the repository with no check, where the host's cart
            // service validates the variant, stock and quantity limits and returns warnings
            // instead of adding when any fail.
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
            if (_shoppingCartSettings.DisplayCartAfterAddingProduct || Request.UrlReferrer == null)
                return RedirectToRoute("ShoppingCart");
            return Redirect(Request.UrlReferrer.ToString());
        }
    }

    public class PictureController : BaseNopController
    {
        private readonly Nop.Services.Media.IPictureService _pictureService;

        public PictureController(Nop.Services.Media.IPictureService pictureService)
        {
            _pictureService = pictureService;
        }

        public ActionResult Show(int id)
        {
            var picture = _pictureService.GetPictureById(id);
            return picture == null ? (ActionResult)HttpNotFound() : File(picture.PictureBinary, picture.MimeType);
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
