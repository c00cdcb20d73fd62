/*
 * Supplies two small partials: the list of compared products and the shopping cart item count.
 * CompareProducts returns an empty model when product comparison is disabled. Otherwise it adds
 * one entry per compared product, with its localized name, id and SE name. ShoppingCartBox returns
 * empty content when the mini shopping cart is disabled. Otherwise it sums the quantities of the
 * current customer's items whose type is ShoppingCart. Both actions render the partial without a
 * model when ModelState is invalid.
 */
namespace ObneRia.Theme.Electronics.Controllers
{
    using System.Linq;
    using System.Web.Mvc;
    using global::Nop.Core;
    using global::Nop.Core.Domain.Catalog;
    using global::Nop.Core.Domain.Common;
    using global::Nop.Core.Domain.Orders;
    using global::Nop.Services.Catalog;
    using global::Nop.Services.Localization;
    using ObneRia.Theme.Electronics.Models.Common;

    public class ElectronicsThemeCommonController : Controller
    {
        #region Private members

        private readonly ICompareProductsService compareProductsService;
        private readonly IWorkContext workContext;
        private readonly CatalogSettings catalogSettings;
        private readonly ShoppingCartSettings shoppingCartSettings;

        #endregion

        #region Constructors

        public ElectronicsThemeCommonController(ICompareProductsService compareProductsService,
                                       IWorkContext workContext,
                                       CatalogSettings catalogSettings,
                                       ShoppingCartSettings shoppingCartSettings)
        {
            this.compareProductsService = compareProductsService;
            this.workContext = workContext;
            this.catalogSettings = catalogSettings;
            this.shoppingCartSettings = shoppingCartSettings;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Child action only: it renders inside another view and cannot be requested by URL.
        /// </summary>
        [ChildActionOnly]
        public ActionResult CompareProducts()
        {
            // An invalid ModelState renders the partial with a null model.
            if (!ModelState.IsValid)
            {
                return PartialView();
            }

            var model = new CompareProductsModel();
            // A disabled comparison still gets a model with an empty Products list, so the view
            // never receives null here.
            if (this.catalogSettings.CompareProductsEnabled == false)
            {
                return PartialView(model);
            }

            foreach (var product in compareProductsService.GetComparedProducts())
            {
                var productModel = new CompareProductsProductModel
                {
                    DisplayName = product.GetLocalized(x => x.Name),
                    Id = product.Id,
                    SeName = product.SeName
                };
                model.Products.Add(productModel);
            }

            return PartialView(model);
        }

        public ActionResult ShoppingCartBox()
        {
            if (!ModelState.IsValid)
            {
                return PartialView();
            }

            //display "number of items" only when mini shopping cart is displayed
            if (!shoppingCartSettings.MiniShoppingCartEnabled)
            {
                // Returns empty content instead of the partial, so the cart box renders nothing.
                return Content(string.Empty);
            }

            // Keeps only items of type ShoppingCart, so items of other cart types are not counted.
            var cart = workContext.CurrentCustomer.ShoppingCartItems
                .Where(sci => sci.ShoppingCartType == ShoppingCartType.ShoppingCart)
                .ToList();
            
            // This is the total quantity, not the number of lines. Two lines with quantities 3 and
            // 1 give 4, and an empty cart gives 0.
            var model = new ShoppingCartBoxModel
            {
                ItemsCount = cart.Sum(item => item.Quantity)
            };

            return PartialView(model);
        }
        #endregion
    }
}
