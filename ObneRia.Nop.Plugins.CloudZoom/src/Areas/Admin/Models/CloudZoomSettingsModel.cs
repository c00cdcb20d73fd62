/*
 * Holds the CloudZoom settings that the admin page edits, and pairs each setting with a flag for
 * the chosen store. The constructor fills the zoom position choices, so a model that has just been
 * created already has a complete dropdown. CloudZoomValidator checks this model before it is
 * saved. It requires TintOpacity to be from 0 to 1 and SmoothMove to be from 1 to 1000.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;

/// <summary>
/// Admin form model; each setting has a matching override flag telling whether the value is saved
/// for the chosen store.
/// </summary>
public class CloudZoomSettingsModel
{
    #region Constructors

    /// <summary>
    /// Fills the position list on creation so the dropdown has its choices even before settings are
    /// loaded.
    /// </summary>
    public CloudZoomSettingsModel()
    {
        // Each call builds a new list, so two model instances never share the same choices
        // collection.
        this.AvailableZoomPositions = GetAvailableZoomPositions();
    }

    #endregion

    #region Properties

    public bool IsTrialVersion { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.Enable")]
    public bool Enable { get; set; }

    public bool Enable_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.EnableClickToZoom")]
    public bool EnableClickToZoom { get; set; }
    public bool EnableClickToZoom_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.EnablePictureThumbnailsInCarousel")]
    public bool EnablePictureThumbnailsInCarousel { get; set; }
    public bool EnablePictureThumbnailsInCarousel_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomWidthInPixels")]
    public int ZoomWidth { get; set; }

    public bool ZoomWidth_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomHeightInPixels")]
    public int ZoomHeight { get; set; }

    public bool ZoomHeight_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.AdjustX")]
    public int AdjustX { get; set; }

    public bool AdjustX_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.AdjustY")]
    public int AdjustY { get; set; }

    public bool AdjustY_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.EnableTint")]
    public bool EnableTint { get; set; }

    public bool EnableTint_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TintColor")]
    public string TintColor { get; set; }

    public bool TintColor_OverrideForStore { get; set; }

    /// <summary>
    /// Edit fields show the opacity with two decimal places, so 0.5 appears as 0.50. The validator
    /// accepts values from 0 to 1 inclusive.
    /// </summary>
    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TintOpacity")]
    [DisplayFormat(DataFormatString = "{0:F2}", ApplyFormatInEditMode = true)]
    public double TintOpacity { get; set; }

    public bool TintOpacity_OverrideForStore { get; set; }

    /// <summary>
    /// The validator limits this value to the range 1 to 1000, so zero is never accepted from this
    /// form.
    /// </summary>
    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.SmoothMove")]
    public int SmoothMove { get; set; }

    public bool SmoothMove_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TouchStartDelay")]
    public bool TouchStartDelay { get; set; }

    public bool TouchStartDelay_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ShowTitle")]
    public bool ShowTitle { get; set; }

    public bool ShowTitle_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.DefaultImageContainerSelector")]
    public string DefaultImageContainerSelector { get; set; }

    public bool DefaultImageContainerSelector_OverrideForStore { get; set; }
    
    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.SelectorOfTheParentElementOfTheCloudZoomWindow")]
    public string SelectorOfTheParentElementOfTheCloudZoomWindow { get; set; }

    public bool SelectorOfTheParentElementOfTheCloudZoomWindow_OverrideForStore { get; set; }

    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomAutoInside")]
    public int ZoomAutoInside { get; set; }

    public bool ZoomAutoInside_OverrideForStore { get; set; }

    /// <summary>
    /// This is stored as plain text. Its choices on the form come from AvailableZoomPositions.
    /// </summary>
    [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomPosition")]
    public string ZoomPosition { get; set; }

    public bool ZoomPosition_OverrideForStore { get; set; }

    /// <summary>
    /// This is not a stored setting, so it has no matching override flag.
    /// </summary>
    public IList<SelectListItem> AvailableZoomPositions { get; set; }

    /// <summary>
    /// Offers the positions the component reads: "outside", "inside" and "element".
    /// </summary>
    private static IList<SelectListItem> GetAvailableZoomPositions()
    {
        // The order of this list sets the order of the dropdown choices, with "outside" first.
        var positions = new List<string>
        {
            "outside",
            "inside",
            "element",
        };

        // Text and Value are the same string, so the saved value is exactly the word shown. For
        // example, picking "element" stores "element".
        return positions.Select(position => new SelectListItem
        {
            Text = position,
            Value = position
        }).ToList();
    }

    /// <summary>
    /// Store id whose settings are being edited; the override flags refer to this store.
    /// </summary>
    public int ActiveStoreScopeConfiguration { get; set; }

    #endregion
}
