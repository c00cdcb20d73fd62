/*
 * Declares storage operations for Carousel entities: insert, update and delete, plus lookups of
 * all carousels, one by name or id, and those assigned to a widget zone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Services
{
    public interface IJCarouselService
    {
        Task InsertCarouselAsync(Carousel carousel);

        Task UpdateCarouselAsync(Carousel carousel);

        Task DeleteCarouselAsync(Carousel carousel);

        Task<IList<Carousel>> GetAllCarouselsAsync();

        Task<Carousel> GetCarouselByNameAsync(string carouselName);

        /// <summary>
        /// Callers in the admin controller treat a null result as a missing carousel.
        /// </summary>
        Task<Carousel> GetCarouselByIdAsync(int carouselId);

        Task<IList<Carousel>> GetCarouselsByWidgetZoneAsync(string widgetZone);
    }
}
