/*
 * Holds an optional country, optional state or province and a postal code for estimating shipping.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    public class CalculateEstimateShippingResultModel
    {
        public int? CountryId { get; set; }
        public int? StateProvinceId { get; set; }
        public string ZipPostalCode { get; set; }
    }
}
