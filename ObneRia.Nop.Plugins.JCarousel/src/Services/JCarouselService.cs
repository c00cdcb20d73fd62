/*
 * Persists carousels and keeps each carousel's JCarouselEntitySettings in the entity-settings
 * store, keyed by the plugin entity type and the carousel id. Insert, update and delete write the
 * row, then save or remove the settings, then publish the matching entity event. The id and
 * widget-zone lookups attach loaded settings, but the name lookup and GetAllCarouselsAsync do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Events;
using ObneRia.Nop.EntitySettings.Services.EntitySettings;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;
using Nop.Data;
using Nop.Data.Extensions;

namespace ObneRia.Nop.Plugins.JCarousel.Services
{
    public class JCarouselService : IJCarouselService
    {
        private readonly IEntitySettingService _entitySettingService;
        private readonly IEventPublisher _eventPublisher;
        private readonly IRepository<Carousel> _jCarouselRepository;
        private readonly IRepository<EntityWidgetMapping> _entityWidgetMappingRepository;

        public JCarouselService(IEntitySettingService entitySettingService, IEventPublisher eventPublisher, IRepository<Carousel> jCarouselRepository, IRepository<EntityWidgetMapping> entityWidgetMappingRepository)
        {
            this._entitySettingService = entitySettingService;
            this._eventPublisher = eventPublisher;
            this._jCarouselRepository = jCarouselRepository;
            this._entityWidgetMappingRepository = entityWidgetMappingRepository;
        }

        public async Task InsertCarouselAsync(Carousel carousel)
        {
            if (carousel == null)
            {
                throw new ArgumentNullException("carousel");
            }

            // The row is written first because the settings are keyed by carousel.Id, and the
            // event comes last, so an exception from either write means no event is published.
            await this._jCarouselRepository.InsertAsync(carousel);
            await this._entitySettingService.SaveSettingsAsync(carousel.JCarouselEntitySettings, Plugin.EntityType, carousel.Id);
            await this._eventPublisher.EntityInsertedAsync(carousel);
        }

        public async Task UpdateCarouselAsync(Carousel carousel)
        {
            if (carousel == null)
            {
                throw new ArgumentNullException("carousel");
            }

            await this._jCarouselRepository.UpdateAsync(carousel);
            // Each update passes the carousel's current JCarouselEntitySettings to
            // SaveSettingsAsync under the same entity type and id used on insert.
            await this._entitySettingService.SaveSettingsAsync(carousel.JCarouselEntitySettings, Plugin.EntityType, carousel.Id);
            await this._eventPublisher.EntityUpdatedAsync(carousel);
        }

        public async Task DeleteCarouselAsync(Carousel carousel)
        {
            if (carousel == null)
            {
                throw new ArgumentNullException("carousel");
            }

            await this._jCarouselRepository.DeleteAsync(carousel);
            // Settings are removed by type and id, so only the Id of the deleted carousel is
            // needed for this step.
            await this._entitySettingService.DeleteSettingsAsync<JCarouselEntitySettings>(Plugin.EntityType, carousel.Id);
            await this._eventPublisher.EntityDeletedAsync(carousel);
        }

        public async Task<IList<Carousel>> GetAllCarouselsAsync()
        {
            // Settings are not loaded here, unlike in the id and widget-zone lookups.
            return await this._jCarouselRepository.Table
                .Select(s => s)
                .ToListAsync();
        }

        public async Task<Carousel> GetCarouselByNameAsync(string name)
        {
            // Returns the first carousel whose name matches exactly, or null when none does, and
            // does not attach settings.
            return await this._jCarouselRepository.Table
                .Where(c => c.Name == name)
                .FirstOrDefaultAsync();
        }

        public async Task<Carousel> GetCarouselByIdAsync(int carouselId)
        {
            // An id of 0 returns null without a repository call.
            if (carouselId == 0)
            {
                return null;
            }

            var carousel = await this._jCarouselRepository.GetByIdAsync(carouselId);
            if (carousel == null)
            {
                return null;
            }

            // Settings live outside the carousel row, so they are loaded separately and attached
            // before the carousel is returned.
            var settings = await this._entitySettingService.LoadEntitySettingsAsync<JCarouselEntitySettings>(Plugin.EntityType, carousel.Id);
            carousel.JCarouselEntitySettings = settings;

            return carousel;
        }

        public async Task<IList<Carousel>> GetCarouselsByWidgetZoneAsync(string widgetZone)
        {
            // The inner join yields one result per matching widget mapping, so a carousel mapped
            // twice to the same zone appears twice, in the order of the mappings' DisplayOrder.
            var filteredCarousels = await (from carousel in this._jCarouselRepository.Table
                                           join entityWidgetMapping in this._entityWidgetMappingRepository.Table on carousel.Id equals entityWidgetMapping.EntityId
                                           where entityWidgetMapping.EntityType == Plugin.EntityType && entityWidgetMapping.WidgetZone == widgetZone
                                           orderby entityWidgetMapping.DisplayOrder
                                           select carousel)
                                           .ToListAsync();
            // Each returned carousel costs one more settings load, so N carousels mean N further
            // loads after the join.
            foreach (var carousel in filteredCarousels)
            {
                var settings = await this._entitySettingService.LoadEntitySettingsAsync<JCarouselEntitySettings>(Plugin.EntityType, carousel.Id);
                carousel.JCarouselEntitySettings = settings;
            }

            return filteredCarousels;
        }
    }
}
