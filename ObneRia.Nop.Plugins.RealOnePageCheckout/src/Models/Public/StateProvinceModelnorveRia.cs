/*
 * Holds a state or province entry as value and display text.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public class StateProvinceModelnorveRia
    {
        public string Value { get; set; }

        public string Text { get; set; }
    }
}
