namespace ObneRia.Nop.Plugins.AjaxCart.Models
{
    /// <summary>
    /// The settings page's form; mapped to and from NopAjaxCartSettings (see MappingExtensions).
    /// </summary>
    public class NopAjaxCartSettingsModel
    {
        public bool EnableOnCatalogPages { get; set; }

        public bool EnableOnMultiProductVariants { get; set; }

        public bool EnableAutomaticIntegration { get; set; }
    }
}
