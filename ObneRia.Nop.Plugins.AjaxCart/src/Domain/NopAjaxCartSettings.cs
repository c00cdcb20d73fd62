using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.AjaxCart.Domain
{
    /// <summary>
    /// Read by the catalog action filters (both flags must be on) and by the route provider
    /// (automatic integration, when the routes are registered).
    /// </summary>
    public class NopAjaxCartSettings : ISettings
    {
        public bool EnableOnCatalogPages { get; set; }

        public bool EnableOnMultiProductVariants { get; set; }

        public bool EnableAutomaticIntegration { get; set; }
    }
}
