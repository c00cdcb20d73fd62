using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Plugins.AjaxCart.Models;

namespace ObneRia.Nop.Plugins.AjaxCart.Models
{
    /// <summary>
    /// Plain data holder. Nothing here checks that ProductVariantId belongs to ProductId, or that
    /// either id is non-zero.
    /// </summary>
    public class AddProductVariantToCartAjaxButtonModel
    {
        #region Fields

        public int ProductId { get; set; }

        public int ProductVariantId { get; set; }

        public NopAjaxCartSettingsModel NopAjaxCartSettingsModel { get; set; }

        /// <summary>
        /// If the shopping cart flyout and other settings models are added to the page
        /// </summary>
        public bool ShouldAddSettings { get; set; }

        public string ButtonValue { get; set; }

        #endregion
    }
}
