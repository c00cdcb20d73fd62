/*
 * Holds the admin-edited settings for a 3D carousel: the overall and per-picture sizes, a vertical
 * radius, a position, speed and mouse-wheel factors, and auto-rotation. Each editable property has
 * a resource key for its label. The four Px properties turn integer sizes into CSS pixel strings
 * for the view.
 */
using System.Globalization;
using System.Web;
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D
{
    public class Carousel3DSettingsModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.Width")]
        public int Width { get; set; }
        /// <summary>
        /// Formatting with the invariant culture keeps the output the same whatever the request
        /// culture is, e.g. Width 600 always gives "600px"; the other three Px properties follow
        /// the same pattern.
        /// </summary>
        public string WidthPx { get { return string.Format(CultureInfo.InvariantCulture, "{0}px", Width); } }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.Height")]
        public int Height { get; set; }
        public string HeightPx { get { return string.Format(CultureInfo.InvariantCulture, "{0}px", Height); } }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.PictureWidth")]
        public int PictureWidth { get; set; }
        public string PictureWidthPx { get { return string.Format(CultureInfo.InvariantCulture, "{0}px", PictureWidth); } }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.PictureHeight")]
        public int PictureHeight { get; set; }
        public string PictureHeightPx { get { return string.Format(CultureInfo.InvariantCulture, "{0}px", PictureHeight); } }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.YRaduis")]
        public int YRadius { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.XPosition")]
        public int XPosition { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.YPosition")]
        public int YPosition { get; set; }

        /// <summary>
        /// Speed and MouseWheel are doubles, so fractional values such as 0.5 can be entered,
        /// unlike the integer sizes and delays.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.Speed")]
        public double Speed { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.MouseWheel")]
        public double MouseWheel { get; set; }

        /// <summary>
        /// AutoRotateDelay is a plain integer with no range checks here, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.AutoRotateDelay")]
        public int AutoRotateDelay { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Carousel3DSettings.AutoRotate")]
        public bool AutoRotate { get; set; }
    }
}
