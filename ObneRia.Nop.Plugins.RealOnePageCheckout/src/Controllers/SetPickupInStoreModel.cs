/*
 * Carries whether the customer picks up in store, and the chosen pickup point.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class SetPickupInStoreModel
    {
        public bool PickUpInStore { get; set; }

        public string PickUpPoint { get; set; }
    }
}
