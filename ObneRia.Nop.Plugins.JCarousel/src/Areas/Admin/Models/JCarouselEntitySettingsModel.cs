/*
 * Holds the per-carousel display options edited in the admin area, with each label taken from the
 * localization resource named in its attribute. JCarouselValidator reaches this record through
 * JCarouselSettingsModel.JCarouselEntitySettings and checks only ProductImageSize, so the other
 * numeric values pass through unvalidated.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;

public record JCarouselEntitySettingsModel : BaseNopModel
{
    #region Properties

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.NumberOfItems")]
    public int NumberOfItems { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.NumberOfVisibleItems")]
    public int NumberOfVisibleItems { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Skin")]
    public string Skin { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.StartIndex")]
    public int StartIndex { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ScrollItems")]
    public int ScrollItems { get; set; }

    /// <summary>
    /// The label resource key names seconds, while the property name itself carries no unit.
    /// </summary>
    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.AutoscrollInSeconds")]
    public int Autoscroll { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.AutoscrollHoverPause")]
    public bool AutoscrollHoverPause { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.LoopItems")]
    public bool LoopItems { get; set; }

    /// <summary>
    /// Kept as a string rather than a number, so the form binds whatever text is entered without
    /// numeric parsing.
    /// </summary>
    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.AnimationSpeed")]
    public string AnimationSpeed { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.NavigationDots")]
    public bool NavigationDots { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.NavigationArrows")]
    public bool NavigationArrows { get; set; }

    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowTitle")]
    public bool ShowTitle { get; set; }

    /// <summary>
    /// Must be zero or more, as enforced by JCarouselValidator.
    /// </summary>
    [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ProductImageSize")]
    public int ProductImageSize { get; set; }

    #endregion
}
