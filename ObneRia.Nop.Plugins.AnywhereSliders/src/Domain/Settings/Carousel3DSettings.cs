/*
 * Holds the 3D carousel options of one slider as an entity row tied to it through SliderId, with
 * Slider as the navigation property. SliderService finds it by SliderId and saves it by inserting
 * when Id is 0 and updating otherwise.
 */
using Nop.Core;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings
{
    /// <summary>
    /// The 3D carousel settings of one slider.
    /// </summary>
    public class Carousel3DSettings : BaseEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int PictureWidth { get; set; }

        public int PictureHeight { get; set; }

        public int YRadius { get; set; }

        public int XPosition { get; set; }

        public int YPosition { get; set; }

        public double Speed { get; set; }

        public double MouseWheel { get; set; }

        public int AutoRotateDelay { get; set; }

        public bool AutoRotate { get; set; }
    }
}
