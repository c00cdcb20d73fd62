using Nop.Core;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    /// <summary>
    /// Places a slider in a widget zone, at its display order among the zone's sliders.
    /// </summary>
    public class SliderWidget : BaseEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public string WidgetZone { get; set; }

        public int DisplayOrder { get; set; }
    }
}
