/*
 * Links one carousel to a widget zone, with an order for placing it there.
 */
using Nop.Core;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    public class CarouselWidget : BaseEntity
    {
        public int CarouselId { get; set; }

        public virtual Carousel JCarousel { get; set; }

        public string WidgetZone { get; set; }

        public int DisplayOrder { get; set; }
    }
}
