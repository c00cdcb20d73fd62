/*
 * Extends the platform's address model with VAT, country and state/province sub-models, a
 * string-to-flag settings map and a selection flag.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public record AddressModelnorveRia : global::Nop.Web.Models.Common.AddressModel
    {
        public VatModelnorveRia Vat { get; set; }
        public CountryModelnorveRia Country { get; set; }
        public StateProvinceModelnorveRia StateProvince { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until set.
        /// </summary>
        public IDictionary<string, bool> Settings { get; set; }
        public bool Selected { get; set; }
    }
}
