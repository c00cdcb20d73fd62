/*
 * Result of adding a product to the cart, with every field a string: status, warnings, error
 * message, redirect URL and the product-added window.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.Controllers
{
    public class AddProductToCartResult
    {
        public string Status { get; set; }

        public string AddToCartWarnings { get; set; }

        public string ErrorMessage { get; set; }

        public string RedirectUrl { get; set; }

        public string ProductAddedToCartWindow { get; set; }
    }
}
