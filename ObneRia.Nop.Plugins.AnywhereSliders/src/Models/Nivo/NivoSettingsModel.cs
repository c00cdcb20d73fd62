/*
 * Holds the admin-edited settings for a Nivo slider, including the selected effect and theme and
 * the option lists that the edit form offers for them. The constructor fills the effect list with
 * a fixed set and leaves the theme list empty for the caller to fill. The other properties are
 * plain values, each labeled through a resource key, and WidthPx and HeightPx give the size as CSS
 * pixel strings.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo
{
    public class NivoSettingsModel : BaseNopEntityModel
    {
        /// <summary>
        /// Each new instance gets its own lists, so a caller that adds items for one request does
        /// not change another model's options.
        /// </summary>
        public NivoSettingsModel()
        {
            // Starts empty and is not filled anywhere in this class, so the theme choices must be
            // added before the form is rendered, or the list offers no options.
            this.AvailableThemes = new List<SelectListItem>();

            // Sixteen fixed effects, each with Text equal to Value, so the name shown in the list
            // is exactly the string that is posted back into Effect.
            this.AvailableEffects = new List<SelectListItem>
            {
                new SelectListItem { Text = "sliceDown", Value = "sliceDown" },
                new SelectListItem { Text = "sliceDownLeft", Value = "sliceDownLeft" },
                new SelectListItem { Text = "sliceUp", Value = "sliceUp" },
                new SelectListItem { Text = "sliceUpLeft", Value = "sliceUpLeft" },
                new SelectListItem { Text = "sliceUpDown", Value = "sliceUpDown" },
                new SelectListItem { Text = "sliceUpDownLeft", Value = "sliceUpDownLeft" },
                new SelectListItem { Text = "fold", Value = "fold" },
                new SelectListItem { Text = "fade", Value = "fade" },
                new SelectListItem { Text = "random", Value = "random" },
                new SelectListItem { Text = "slideInRight", Value = "slideInRight" },
                new SelectListItem { Text = "slideInLeft", Value = "slideInLeft" },
                new SelectListItem { Text = "boxRandom", Value = "boxRandom" },
                new SelectListItem { Text = "boxRain", Value = "boxRain" },
                new SelectListItem { Text = "boxRainReverse", Value = "boxRainReverse" },
                new SelectListItem { Text = "boxRainGrow", Value = "boxRainGrow" },
                new SelectListItem { Text = "boxRainGrowReverse", Value = "boxRainGrowReverse" },
            };
        }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.AutoSlideInterval")]
        public int AutoSlideInterval { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.EnableControlNavigation")]
        public bool EnableControlNavigation { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Links")]
        public bool Links { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Width")]
        public int Width { get; set; }
        /// <summary>
        /// string.Format without a culture uses the current thread culture, e.g. Width 960 gives
        /// "960px"; HeightPx is built the same way.
        /// </summary>
        public string WidthPx => string.Format("{0}px", Width);

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Height")]
        public int Height { get; set; }
        public string HeightPx => string.Format("{0}px", Height);

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.PauseOnHover")]
        public bool PauseOnHover { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.ShowCaption")]
        public bool ShowCaption { get; set; }
        
        /// <summary>
        /// Meant to hold one Value from AvailableEffects, but this model does not check that the
        /// posted string is in that list.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Effect")]
        public string Effect { get; set; }
        /// <summary>
        /// Has a public setter, so a caller or the model binder can replace the default effect list
        /// entirely.
        /// </summary>
        public IList<SelectListItem> AvailableEffects { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Theme")]
        public string Theme { get; set; }
        /// <summary>
        /// Paired with Theme in the same way that AvailableEffects is paired with Effect, as the
        /// source of choices for a select list.
        /// </summary>
        public IList<SelectListItem> AvailableThemes { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.AnimationSpeed")]
        public int AnimationSpeed { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.EnableDirectionNavigation")]
        public bool EnableDirectionNavigation { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.DirectionNavigationShowOnHoverOnly")]
        public bool DirectionNavigationShowOnHoverOnly { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.KeyboardNavigation")]
        public bool KeyboardNavigation { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.EnableControlNavigationThumbs")]
        public bool EnableControlNavigationThumbs { get; set; }

        /// <summary>
        /// Plain integer with no range checks here; the model accepts any value, including zero.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.ThumbsBiggerSize")]
        public int ThumbsBiggerSize { get; set; }

        /// <summary>
        /// A double, so fractional values such as 0.8 are kept; the model puts no bounds on it.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.CaptionOpacity")]
        public double CaptionOpacity { get; set; }

        /// <summary>
        /// Free text for the previous and next controls; it may be null when nothing is entered.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.PrevText")]
        public string PrevText { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.NextText")]
        public string NextText { get; set; }

        /// <summary>
        /// Slices, BoxCols and BoxRows are plain integers with no validation here, so zero or
        /// negative values are stored as entered.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.Slices")]
        public int Slices { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.BoxCols")]
        public int BoxCols { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.NivoSettings.BoxRows")]
        public int BoxRows { get; set; }
    }
}
