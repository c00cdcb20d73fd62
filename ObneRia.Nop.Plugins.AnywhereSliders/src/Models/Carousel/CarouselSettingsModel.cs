/*
 * Holds the admin-edited settings for a carousel slider, and each editable property carries a
 * resource key that supplies its localized label. WidthPx and HeightPx derive CSS pixel strings
 * from the stored integers for use in markup, so only Width and Height need to be set.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel
{
    public class CarouselSettingsModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.AutoSlideInterval")]
        public int AutoSlideInterval { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.Navigation")]
        public bool Navigation { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.Links")]
        public bool Links { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.Width")]
        public int Width { get; set; }
        /// <summary>
        /// Read-only and recomputed on every read with the current culture, e.g. Width 800 gives
        /// "800px"; HeightPx below works the same way from Height.
        /// </summary>
        public string WidthPx => string.Format("{0}px", Width);

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.Height")]
        public int Height { get; set; }
        public string HeightPx => string.Format("{0}px", Height);

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.HoverPause")]
        public bool HoverPause { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.CarouselSettings.ShowTitle")]
        public bool ShowTitle { get; set; }
    }
}
