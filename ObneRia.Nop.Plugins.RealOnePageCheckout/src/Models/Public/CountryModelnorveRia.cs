/*
 * Holds a country entry as a value and display text pair.
 */
namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public class CountryModelnorveRia
    {
        public string Value { get; set; }

        public string Text { get; set; }
    }
}
