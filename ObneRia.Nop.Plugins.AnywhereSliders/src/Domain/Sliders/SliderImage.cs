using Nop.Core;
using Nop.Core.Domain.Localization;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    /// <summary>
    /// One slide of a slider: its picture, link, alt and display text (all three localized).
    /// </summary>
    public class SliderImage : BaseEntity, ILocalizedEntity
    {
        public int SliderId { get; set; }

        public virtual Slider Slider { get; set; }

        public string DisplayText { get; set; }

        public string Url { get; set; }

        public string Alt { get; set; }

        public bool Visible { get; set; }

        public int DisplayOrder { get; set; }

        public int PictureId { get; set; }
    }
}
