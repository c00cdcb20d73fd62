namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Controllers
{
    /// <summary>
    /// Carries a shipping method system name and a separate selected name string.
    /// </summary>
    public class UpdateShippingMethodModel
    {
        public string ShippingMethodSystemName { get; set; }

        public string SelectedName { get; set; }
    }
}
