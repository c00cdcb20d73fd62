/*
 * Admin form model binding one widget to a carousel: CarouselId holds the chosen carousel,
 * Carousels the dropdown options.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    public class ConfigureWidgetModel : BaseNopModel
    {
        public int WidgetId { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.JCarousel.Admin.Widget.Carousel")]
        public int CarouselId { get; set; }
        public SelectList Carousels { get; set; }
    }
}
