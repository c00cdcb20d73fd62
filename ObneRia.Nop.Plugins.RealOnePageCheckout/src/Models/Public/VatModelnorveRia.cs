/*
 * Carries a VAT number together with its status as plain strings.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public class VatModelnorveRia
    {
        public string VatNumber { get; set; }

        public string VatNumberStatus { get; set; }
    }
}
