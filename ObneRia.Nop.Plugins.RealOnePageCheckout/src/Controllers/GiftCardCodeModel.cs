/*
 * Pairs a gift card's numeric id with its coupon code text.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class GiftCardCodeModel
    {
        public int GiftCardId { get; set; }
        public string GiftCardCouponCode { get; set; }
    }
}
