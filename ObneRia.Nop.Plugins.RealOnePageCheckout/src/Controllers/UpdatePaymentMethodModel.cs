/*
 * Carries the system name of a chosen payment method in a request.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class UpdatePaymentMethodModel
    {
        public string PaymentMethodSystemName { get; set; }
    }
}
