/*
 * Carries a selected country id and the address type it applies to.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class UpdateCountryModel
    {
        public int CountryId { get; set; }

        public string AddressType { get; set; }
    }
}
