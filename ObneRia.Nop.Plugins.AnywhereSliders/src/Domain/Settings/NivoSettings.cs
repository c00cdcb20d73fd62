/*
 * Holds the Nivo slider options of one slider as an entity row tied to it through SliderId.
 * GetNivoSettingsBySliderId reads it, and SaveNivoSettings stores it, inserting when Id is 0 and
 * updating otherwise. Values move to and from NivoSettingsModel through the ToModel and ToEntity
 * extensions.
 */
using Nop.Core;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings
{
    /// <summary>
    /// The Nivo slider settings of one slider.
    /// </summary>
    public class NivoSettings : BaseEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public int AutoSlideInterval { get; set; }

        public bool EnableControlNavigation { get; set; }

        public bool Links { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool PauseOnHover { get; set; }

        public bool ShowCaption { get; set; }

        /// <summary>
        /// Effect and Theme are plain strings, and nothing here checks them against a set of
        /// allowed names.
        /// </summary>
        public string Effect { get; set; }

        public string Theme { get; set; }

        public int AnimationSpeed { get; set; }

        public bool EnableDirectionNavigation { get; set; }

        public bool DirectionNavigationShowOnHoverOnly { get; set; }

        public bool KeyboardNavigation { get; set; }

        public bool EnableControlNavigationThumbs { get; set; }

        public int ThumbsBiggerSize { get; set; }

        public double CaptionOpacity { get; set; }

        public string PrevText { get; set; }

        public string NextText { get; set; }

        public int Slices { get; set; }

        public int BoxCols { get; set; }

        public int BoxRows { get; set; }
    }
}
