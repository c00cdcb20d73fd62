/*
 * Result of adding a variant to the cart: a success flag, a message of any type, and two strings
 * named for the top cart and flyout cart sections.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.Controllers
{
    public class AddProductVariantToCartResult
    {
        #region Fields

        public bool success { get; set; }

        public object message { get; set; }

        public string updatetopcartsectionhtml { get; set; }

        public string updateflyoutcartsectionhtml { get; set; }

        #endregion
    }
}
