/*
 * Declares the data operations on sliders and on everything attached to them: slides, widget-zone
 * placements, category links and the three kinds of settings. Each kind of record has lookups, an
 * insert and a delete. Settings have a single save call instead of separate insert and update
 * calls. SliderService implements it with one repository per entity.
 */
using System.Collections.Generic;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Services
{
    public interface ISliderService
    {
        IList<Slider> GetAllSliders();
        /// <summary>
        /// In SliderService an id of 0 returns null without a query; the same holds for the other
        /// by-id lookups.
        /// </summary>
        Slider GetSliderById(int sliderId);
        Slider GetSliderBySystemName(string systemName);
        void InsertSlider(Slider slider);
        void UpdateSlider(Slider slider);

        /// <summary>
        /// Deletes the slider with its images, widget zones, categories and settings.
        /// </summary>
        void DeleteSlider(Slider slider);

        IList<SliderImage> GetAllSliderImages(int sliderId);

        /// <summary>
        /// The slider's visible images by display order.
        /// </summary>
        IList<SliderImage> GetAllVisibleSliderImages(int sliderId);
        SliderImage GetSliderImageById(int sliderImageId);
        void InsertSliderImage(SliderImage sliderImage);
        void UpdateSliderImage(SliderImage sliderImage);
        void DeleteSliderImage(SliderImage sliderImage);

        /// <summary>
        /// Each returns the first row whose SliderId matches, or null when the slider has no
        /// settings of that kind.
        /// </summary>
        CarouselSettings GetCarouselSettingsBySliderId(int sliderId);
        Carousel3DSettings GetCarousel3DSettingsBySliderId(int sliderId);
        NivoSettings GetNivoSettingsBySliderId(int sliderId);

        /// <summary>
        /// Inserts settings without id, updates the others.
        /// </summary>
        void SaveCarouselSettings(CarouselSettings settings);
        void SaveCarousel3DSettings(Carousel3DSettings settings);
        void SaveNivoSettings(NivoSettings settings);

        /// <summary>
        /// The sliders placed in the zone, by display order.
        /// </summary>
        IList<SliderWidget> GetSliderWidgetsByWidgetZone(string widgetZone);
        /// <summary>
        /// Returns the slider's placements in every zone, ordered by zone name and then by display
        /// order.
        /// </summary>
        IList<SliderWidget> GetSliderWidgetsBySliderId(int sliderId);
        SliderWidget GetSliderWidgetById(int sliderWidgetId);
        void InsertSliderWidget(SliderWidget sliderWidget);
        void DeleteSliderWidget(SliderWidget sliderWidget);

        IList<SliderCategory> GetAllSliderCategoryBySliderId(int sliderId);
        IList<SliderCategory> GetAllSliderCategoryByCategoryId(int categoryId);
        SliderCategory GetSliderCategoryById(int sliderCategoryId);
        void InsertSliderCategory(SliderCategory sliderCategory);
        void DeleteSliderCategory(SliderCategory sliderCategory);
    }
}
