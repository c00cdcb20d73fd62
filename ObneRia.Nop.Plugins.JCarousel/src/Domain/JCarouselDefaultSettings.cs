/*
 * Default display values for carousels, held as an ISettings class so the platform's settings
 * store can load and save them. The fields match the display columns that JCarouselMap puts on
 * Carousel.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    public class JCarouselDefaultSettings : ISettings
    {
        public int NumberOfItems { get; set; }

        public int ImageSize { get; set; }

        public bool ShowItemsName { get; set; }

        public bool ShowTitle { get; set; }

        public bool ShowProdictsPrice { get; set; }

        public bool ShowProdictsOldPrice { get; set; }

        public bool ShowShortDescription { get; set; }

        public bool ShowDetailsButton { get; set; }

        public int StartIndex { get; set; }

        public int ScrollItems { get; set; }

        public string Skin { get; set; }
    }
}
