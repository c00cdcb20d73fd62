/*
 * Implements ISliderService on Nop's generic repositories, one per entity, all passed in through
 * the constructor. Lookups build LINQ queries on each repository's Table and finish with ToList,
 * so callers get fixed lists rather than live queries. Id lookups return null for id 0 at once.
 * DeleteSlider removes every dependent row before the slider itself. The three settings saves
 * share one helper that chooses insert or update from the Id.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core;
using Nop.Core.Data;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Services
{
    public class SliderService : ISliderService
    {
        /// <summary>
        /// Each repository serves one entity type and is set only in the constructor; the class
        /// keeps no other state.
        /// </summary>
        private readonly IRepository<Slider> sliderRepository;
        private readonly IRepository<SliderImage> sliderImageRepository;
        private readonly IRepository<SliderWidget> sliderWidgetRepository;
        private readonly IRepository<SliderCategory> sliderCategoryRepository;
        private readonly IRepository<CarouselSettings> carouselSettingsRepository;
        private readonly IRepository<Carousel3DSettings> carousel3DSettingsRepository;
        private readonly IRepository<NivoSettings> nivoSettingsRepository;

        public SliderService(
            IRepository<Slider> sliderRepository,
            IRepository<SliderImage> sliderImageRepository,
            IRepository<SliderWidget> sliderWidgetRepository,
            IRepository<SliderCategory> sliderCategoryRepository,
            IRepository<CarouselSettings> carouselSettingsRepository,
            IRepository<Carousel3DSettings> carousel3DSettingsRepository,
            IRepository<NivoSettings> nivoSettingsRepository)
        {
            this.sliderRepository = sliderRepository;
            this.sliderImageRepository = sliderImageRepository;
            this.sliderWidgetRepository = sliderWidgetRepository;
            this.sliderCategoryRepository = sliderCategoryRepository;
            this.carouselSettingsRepository = carouselSettingsRepository;
            this.carousel3DSettingsRepository = carousel3DSettingsRepository;
            this.nivoSettingsRepository = nivoSettingsRepository;
        }

        public IList<Slider> GetAllSliders()
        {
            // Sorted by system name; with no filter, every slider is loaded.
            return this.sliderRepository.Table.OrderBy(s => s.SystemName).ToList();
        }

        public Slider GetSliderById(int sliderId)
        {
            // Id 0 marks an entity that has not been stored (Save inserts on Id 0), so it returns
            // null at once; any other id, negative ones included, goes to the repository.
            return sliderId == 0 ? null : this.sliderRepository.GetById(sliderId);
        }

        public Slider GetSliderBySystemName(string systemName)
        {
            // If several sliders share a system name, ordering by Id makes the lowest Id the one
            // returned. An unknown name gives null.
            return this.sliderRepository.Table.OrderBy(s => s.Id).FirstOrDefault(s => s.SystemName == systemName);
        }

        public void InsertSlider(Slider slider)
        {
            this.sliderRepository.Insert(slider);
        }

        public void UpdateSlider(Slider slider)
        {
            this.sliderRepository.Update(slider);
        }

        /// <summary>
        /// Deletes images, widget placements, category links and each kind of settings first, and
        /// the slider last, so no dependent row is left behind. A null slider throws at slider.Id
        /// before anything is deleted.
        /// </summary>
        public void DeleteSlider(Slider slider)
        {
            DeleteAll(this.sliderImageRepository, this.GetAllSliderImages(slider.Id));
            DeleteAll(this.sliderWidgetRepository, this.GetSliderWidgetsBySliderId(slider.Id));
            DeleteAll(this.sliderCategoryRepository, this.GetAllSliderCategoryBySliderId(slider.Id));
            // Settings are queried directly on their repositories because the Get…BySliderId
            // methods return only the first match; this query removes every row for the slider.
            DeleteAll(this.carouselSettingsRepository, this.carouselSettingsRepository.Table.Where(s => s.SliderId == slider.Id).ToList());
            DeleteAll(this.carousel3DSettingsRepository, this.carousel3DSettingsRepository.Table.Where(s => s.SliderId == slider.Id).ToList());
            DeleteAll(this.nivoSettingsRepository, this.nivoSettingsRepository.Table.Where(s => s.SliderId == slider.Id).ToList());
            this.sliderRepository.Delete(slider);
        }

        /// <summary>
        /// Deletes entities one at a time through the given repository; an empty list does nothing.
        /// </summary>
        private static void DeleteAll<T>(IRepository<T> repository, IEnumerable<T> entities) where T : BaseEntity
        {
            foreach (var entity in entities)
            {
                repository.Delete(entity);
            }
        }

        public IList<SliderImage> GetAllSliderImages(int sliderId)
        {
            // Sorted by DisplayOrder with ties broken by Id. Example: slides with Id 7 and Id 3
            // that both have order 1 come out 3, then 7.
            return this.sliderImageRepository.Table.Where(i => i.SliderId == sliderId).OrderBy(i => i.DisplayOrder).ThenBy(i => i.Id).ToList();
        }

        public IList<SliderImage> GetAllVisibleSliderImages(int sliderId)
        {
            // Visibility is filtered in memory after the ordered query, so hidden slides are
            // loaded and then dropped, and the remaining slides keep the order of the full list.
            return this.GetAllSliderImages(sliderId).Where(i => i.Visible).ToList();
        }

        public SliderImage GetSliderImageById(int sliderImageId)
        {
            return sliderImageId == 0 ? null : this.sliderImageRepository.GetById(sliderImageId);
        }

        public void InsertSliderImage(SliderImage sliderImage)
        {
            this.sliderImageRepository.Insert(sliderImage);
        }

        public void UpdateSliderImage(SliderImage sliderImage)
        {
            this.sliderImageRepository.Update(sliderImage);
        }

        public void DeleteSliderImage(SliderImage sliderImage)
        {
            this.sliderImageRepository.Delete(sliderImage);
        }

        public CarouselSettings GetCarouselSettingsBySliderId(int sliderId)
        {
            // Returns null when the slider has no carousel settings yet. A new object with Id 0
            // passed to SaveCarouselSettings is then inserted rather than updated.
            return this.carouselSettingsRepository.Table.FirstOrDefault(s => s.SliderId == sliderId);
        }

        public Carousel3DSettings GetCarousel3DSettingsBySliderId(int sliderId)
        {
            return this.carousel3DSettingsRepository.Table.FirstOrDefault(s => s.SliderId == sliderId);
        }

        public NivoSettings GetNivoSettingsBySliderId(int sliderId)
        {
            return this.nivoSettingsRepository.Table.FirstOrDefault(s => s.SliderId == sliderId);
        }

        public void SaveCarouselSettings(CarouselSettings settings)
        {
            Save(this.carouselSettingsRepository, settings);
        }

        public void SaveCarousel3DSettings(Carousel3DSettings settings)
        {
            Save(this.carousel3DSettingsRepository, settings);
        }

        public void SaveNivoSettings(NivoSettings settings)
        {
            Save(this.nivoSettingsRepository, settings);
        }

        /// <summary>
        /// Example: a new NivoSettings has Id 0, so it is inserted. Once it is stored with a
        /// nonzero Id, a later save of the same object updates it. An object given a nonzero Id
        /// always goes to Update.
        /// </summary>
        private static void Save<T>(IRepository<T> repository, T entity) where T : BaseEntity
        {
            if (entity.Id == 0)
            {
                repository.Insert(entity);
            }
            else
            {
                repository.Update(entity);
            }
        }

        public IList<SliderWidget> GetSliderWidgetsByWidgetZone(string widgetZone)
        {
            // The zone name must match exactly. Ties in DisplayOrder fall back to Id, so the order
            // is stable.
            return this.sliderWidgetRepository.Table.Where(w => w.WidgetZone == widgetZone).OrderBy(w => w.DisplayOrder).ThenBy(w => w.Id).ToList();
        }

        public IList<SliderWidget> GetSliderWidgetsBySliderId(int sliderId)
        {
            // Ordered by zone and then by display order, with no Id tie-break.
            return this.sliderWidgetRepository.Table.Where(w => w.SliderId == sliderId).OrderBy(w => w.WidgetZone).ThenBy(w => w.DisplayOrder).ToList();
        }

        public SliderWidget GetSliderWidgetById(int sliderWidgetId)
        {
            return sliderWidgetId == 0 ? null : this.sliderWidgetRepository.GetById(sliderWidgetId);
        }

        public void InsertSliderWidget(SliderWidget sliderWidget)
        {
            // Nothing checks whether the slider is already in that zone, so inserting the same
            // pair twice stores two placements.
            this.sliderWidgetRepository.Insert(sliderWidget);
        }

        public void DeleteSliderWidget(SliderWidget sliderWidget)
        {
            this.sliderWidgetRepository.Delete(sliderWidget);
        }

        public IList<SliderCategory> GetAllSliderCategoryBySliderId(int sliderId)
        {
            return this.sliderCategoryRepository.Table.Where(c => c.SliderId == sliderId).OrderBy(c => c.Id).ToList();
        }

        public IList<SliderCategory> GetAllSliderCategoryByCategoryId(int categoryId)
        {
            // Lists every slider link for one category, lowest Id first; a category with no links
            // gives an empty list.
            return this.sliderCategoryRepository.Table.Where(c => c.CategoryId == categoryId).OrderBy(c => c.Id).ToList();
        }

        public SliderCategory GetSliderCategoryById(int sliderCategoryId)
        {
            return sliderCategoryId == 0 ? null : this.sliderCategoryRepository.GetById(sliderCategoryId);
        }

        public void InsertSliderCategory(SliderCategory sliderCategory)
        {
            this.sliderCategoryRepository.Insert(sliderCategory);
        }

        public void DeleteSliderCategory(SliderCategory sliderCategory)
        {
            this.sliderCategoryRepository.Delete(sliderCategory);
        }
    }
}
