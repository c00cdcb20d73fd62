/*
 * Pairs a discount's numeric id with its coupon code text.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class DiscountCodeModel
    {
        public int DiscountId { get; set; }
        public string DiscountCouponCode { get; set; }
    }
}
