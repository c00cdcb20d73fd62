/*
 * Settings record that holds the store's DisplayCartAfterAddingProduct value while the plugin is
 * installed.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.AjaxCart.Domain
{
    public class NopSettingsCache : ISettings
    {
        public NopSettingsCache()
        {
        }

        public bool DisplayCartAfterAddingProduct { get; set; }
    }
}
