using Nop.Core;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    /// <summary>
    /// Ties a slider to the page of one category.
    /// </summary>
    public class SliderCategory : BaseEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public int CategoryId { get; set; }
    }
}
