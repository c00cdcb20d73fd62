using Nop.Core;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    /// <summary>
    /// A slider, found by its system name; SliderType holds a SliderType value.
    /// </summary>
    public class Slider : BaseEntity
    {
        public string SystemName { get; set; }

        public int SliderType { get; set; }
    }
}
