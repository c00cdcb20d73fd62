/*
 * Admin form model for a widget zone choice and a display order, with labels taken from resource
 * keys. SupportedWidgetZones holds the selectable zones as a SelectList.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    using Microsoft.AspNetCore.Mvc.Rendering;

    using global::Nop.Web.Framework.Models;
    using global::Nop.Web.Framework.Mvc.ModelBinding;

    public record JCarouselToWidgetModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.JCarousel.Admin.WidgetZones.WidgetZone")]
        public string WidgetZone { get; set; }

        public SelectList SupportedWidgetZones { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.WidgetZones.DisplayOrder")]
        public int DisplayOrder { get; set; }
    }
}
