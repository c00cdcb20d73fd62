/*
 * Holds the stored plugin settings that CloudZoomComponent reads to build its zoom option strings
 * and that the update migration fills.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.CloudZoom.Domain;

public class CloudZoomSettings : ISettings
{
    public bool IsTrialVersion { get; set; }

    public bool Enable { get; set; }

    public bool EnableClickToZoom { get; set; }

    public bool EnablePictureThumbnailsInCarousel { get; set; }

    /// <summary>
    /// Compared against "inside" and "element"; any other value takes the outside offsets.
    /// </summary>
    public string ZoomPosition { get; set; }

    public int ZoomAutoInside { get; set; }

    public int ZoomWidth { get; set; }

    public int ZoomHeight { get; set; }

    public int AdjustX { get; set; }

    public int AdjustY { get; set; }

    public bool EnableTint { get; set; }

    public string TintColor { get; set; }

    /// <summary>
    /// Limited to 0.0 to 1.0 by the admin validator, and written with invariant culture into the
    /// tint options.
    /// </summary>
    public double TintOpacity { get; set; }

    public int SmoothMove { get; set; }

    public bool TouchStartDelay { get; set; }

    public bool ShowTitle { get; set; }

    public string ElementId { get; set; }

    public string SelectorOfTheParentElementOfTheCloudZoomWindow { get; set; }
    public string DefaultImageContainerSelector { get; set; }
}
