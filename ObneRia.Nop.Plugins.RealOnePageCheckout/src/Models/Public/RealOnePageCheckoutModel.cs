/*
 * Holds checkout page data: product count, whether to show the no-shipping-methods message, and
 * view component names for payment buttons.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public record RealOnePageCheckoutModel : BaseNopModel
    {
        /// <summary>
        /// Starts the list empty, so names can be added without a null check.
        /// </summary>
        public RealOnePageCheckoutModel() => this.ButtonPaymentMethodViewComponentNames = new List<string>();

        public int TotalProducts { get; set; }

        public bool ShowNoShippingMethodsMessage { get; set; }

        public IList<string> ButtonPaymentMethodViewComponentNames { get; set; }
    }
}
