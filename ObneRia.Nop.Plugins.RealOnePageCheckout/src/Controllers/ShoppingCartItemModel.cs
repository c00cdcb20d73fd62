/*
 * Carries a shopping cart item id together with a quantity value.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class ShoppingCartItemModel
    {
        public int CartItemId { get; set; }

        public int CartItemQuantity { get; set; }
    }
}
