/*
 * Bundles what a 3D carousel view needs to render one slider: its images, its settings, the slider
 * id, the HTML element id to target and a theme name.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D
{
    public class Carousel3DModel : BaseNopModel
    {
        public IList<SliderImageModel> SliderImages { get; set; }
        public Carousel3DSettingsModel Settings { get; set; }
        public int SliderId { get; set; }
        public string SliderHtmlElementId { get; set; }
        public string Theme { get; set; }
    }
}
