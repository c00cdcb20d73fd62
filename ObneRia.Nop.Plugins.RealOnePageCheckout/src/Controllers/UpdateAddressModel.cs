/*
 * Carries an address field name, its value, and the address type it belongs to.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class UpdateAddressModel
    {
        public string Field { get; set; }

        public string Value { get; set; }

        public string AddressType { get; set; }
    }
}
