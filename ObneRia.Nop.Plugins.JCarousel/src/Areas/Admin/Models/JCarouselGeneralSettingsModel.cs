/*
 * Plain class carrying the plugin's on/off switch and store-scope data for the general settings
 * page.
 */
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;

public class JCarouselGeneralSettingsModel
{
    [NopResourceDisplayName("ObneRia.JCarousel.Admin.GeneralSettings.Enable")]
    public bool Enable { get; set; }

    /// <summary>
    /// Per-store override flag paired with Enable.
    /// </summary>
    public bool Enable_OverrideForStore { get; set; }

    public bool IsTrialVersion { get; set; }

    public int ActiveStoreScopeConfiguration { get; set; }
}
