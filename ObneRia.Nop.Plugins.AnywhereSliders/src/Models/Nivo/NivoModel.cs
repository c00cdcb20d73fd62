/*
 * Bundles what a Nivo slider view needs to render one slider: its images, its settings, the slider
 * id, the HTML element id to target and a theme name.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo
{
    public class NivoModel : BaseNopModel
    {
        public IList<SliderImageModel> SliderImages { get; set; }
        public NivoSettingsModel Settings { get; set; }
        public int SliderId { get; set; }
        public string SliderHtmlElementId { get; set; }
        public string Theme { get; set; }
    }
}
