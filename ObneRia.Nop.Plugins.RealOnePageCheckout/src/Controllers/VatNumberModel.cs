namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    /// <summary>
    /// Carries a VAT number as a plain string, with no validation here.
    /// </summary>
    public class VatNumberModel
    {
        public string VatNumber { get; set; }
    }
}
