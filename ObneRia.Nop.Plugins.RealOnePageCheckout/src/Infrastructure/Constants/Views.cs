/*
 * Names of the views and partial views that make up the one-page checkout, kept as constants so
 * that callers share one spelling. Each value is the bare view name, without path or extension,
 * and the view engine locates the file.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure.Constants
{
	public class Views
	{
		public const string RealOnePageCheckout_RealOnePageCheckout = "RealOnePageCheckout";
		public const string RealOnePageCheckout_BillingAddress = "BillingAddress";
		public const string RealOnePageCheckout_ShippingAddress = "ShippingAddress";
		public const string RealOnePageCheckout_PaymentMethod = "PaymentMethod";
		public const string RealOnePageCheckout_ShippingMethod = "ShippingMethod";
		public const string RealOnePageCheckout_EstimateShipping = "EstimateShipping";
		public const string RealOnePageCheckout_PaymentMethodInfo = "PaymentMethodInfo";
		public const string RealOnePageCheckout_OrderSummary = "OrderSummary";
		public const string RealOnePageCheckout_OrderTotals = "OrderTotals";
		public const string RealOnePageCheckout_DiscountBox = "DiscountBox";
		public const string RealOnePageCheckout_GiftCardBox = "GiftCardBox";
		public const string RealOnePageCheckout_CheckoutAttributes = "CheckoutAttributes";
		public const string RealOnePageCheckout_OrderConfirm = "OrderConfirm";
	}
}
