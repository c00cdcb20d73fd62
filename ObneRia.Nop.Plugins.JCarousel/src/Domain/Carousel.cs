/*
 * Carousel entity stored in the carousel table. As an ILocalizedEntity it can carry localized
 * values, and as an IStoreMappingSupported entity it can be restricted to mapped stores when
 * LimitedToStores is true. Its display options are held as a JCarouselEntitySettings object.
 */
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

using ObneRia.Nop.Plugins.JCarousel.Domain.Enums;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    public class Carousel : BaseEntity, ILocalizedEntity, IStoreMappingSupported
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string DataSourceType { get; set; }

        public int DataSourceEntityId { get; set; }

        public CarouselType CarouselType { get; set; }
        public JCarouselEntitySettings JCarouselEntitySettings { get; set; }

        public bool LimitedToStores { get; set; }
    }
}
