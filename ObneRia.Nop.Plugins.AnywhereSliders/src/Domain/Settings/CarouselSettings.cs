/*
 * Holds the 2D carousel options of one slider as an entity row tied to it through SliderId. It is
 * converted to and from CarouselSettingsModel by the ToModel and ToEntity extensions.
 */
using Nop.Core;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings
{
    /// <summary>
    /// The 2D carousel settings of one slider.
    /// </summary>
    public class CarouselSettings : BaseEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public int AutoSlideInterval { get; set; }

        public bool Navigation { get; set; }

        public bool Links { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool HoverPause { get; set; }

        public bool ShowTitle { get; set; }
    }
}
