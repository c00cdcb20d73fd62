/*
 * One grid row: a lowercased key with its stored and default values.
 */
namespace ObneRia.Nop.Plugins.Core.Areas.Admin.Models
{
    public class ResetDefaultSettingsModel
    {
        public string Key { get; set; }

        public string CurrentValue { get; set; }

        public string DefaultValue { get; set; }
    }
}
