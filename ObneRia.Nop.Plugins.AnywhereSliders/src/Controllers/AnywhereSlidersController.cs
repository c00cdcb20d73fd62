/*
 * Renders storefront sliders by finding a slider record through the slider service and turning it
 * into one of three views. The public actions Slider, WidgetSlider and CategorySlider find sliders
 * by system name, widget zone or category. Each passes the slider to GetSliderData with an HTML
 * element id built from the ids used in the lookup. GetSliderData loads the visible images and the
 * type-specific settings, builds the matching model and hands it to GetSliderView. When nothing
 * qualifies, an action returns empty content instead of a view.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Web.Controllers;
using ObneRia.Nop.Framework.ActionResults;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Mappings;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Carousel3D;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Nivo;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.MVC;
using ObneRia.Nop.Plugins.AnywhereSliders.Services;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Controllers
{
    public partial class AnywhereSlidersController : BaseNopController
    {
        private readonly ISliderService sliderService;
        private readonly IPictureService pictureService;

        public AnywhereSlidersController(ISliderService sliderService, IPictureService pictureService)
        {
            this.sliderService = sliderService;
            this.pictureService = pictureService;
        }

        public ActionResult Slider(string systemName)
        {
            var slider = this.sliderService.GetSliderBySystemName(systemName);
            if (slider != null)
            {
                // The element id takes the form service-slider-12 for slider 12. This keeps it
                // apart from the widget- and category-based ids that the same slider may also
                // render under.
                return this.GetSliderData(slider, string.Format("service-slider-{0}", slider.Id));
            }

            // An unknown system name yields empty content rather than an error, so the page simply
            // gets no slider markup.
            return this.Content(string.Empty);
        }

        private ActionResult GetSliderData(Slider slider, string elementIdPrefix)
        {
            // Images are loaded once, before the type switch, and all three branches use them;
            // only images the service returns as visible are included.
            var sliderImages = this.sliderService.GetAllVisibleSliderImages(slider.Id);

            // The stored integer type picks the branch; any value outside the three handled
            // members falls to default and gives empty content.
            switch ((SliderType)slider.SliderType)
            {
                case SliderType.Carousel2D:
                    #region Carousel

                    var carouselModel = new CarouselModel();
                    var carouselSettingsEntity = this.sliderService.GetCarouselSettingsBySliderId(slider.Id);
                    var carouselSettingsModel = carouselSettingsEntity.ToModel();
                    // The larger side of the configured box becomes the image size: Width 800 and
                    // Height 450 give 800. The int cast drops any fraction.
                    var carouselDimensions = Math.Max(carouselSettingsEntity.Width, carouselSettingsEntity.Height);

                    var sliderImageModelsForCarousel = 
                        sliderImages.Select(sliderImage => this.CreateSliderImageModel(sliderImage, (int)carouselDimensions)).ToList();

                    carouselModel.SliderImages = sliderImageModelsForCarousel;
                    carouselModel.SliderId = slider.Id;
                    carouselModel.SliderHtmlElementId = elementIdPrefix;
                    carouselModel.Settings = carouselSettingsModel;
                    carouselModel.Theme = ThemeHelper.GetPluginTheme(PluginNames.PluginSystemName);
                    
                    return this.GetSliderView(PluginNames.ViewCarouselSlider, carouselModel);
                    #endregion

                case SliderType.Nivo:
                    #region Nivo slider

                    var nivoModel = new NivoModel();
                    var nivoSettingsEntity = this.sliderService.GetNivoSettingsBySliderId(slider.Id);
                    var nivoSettingsModel = nivoSettingsEntity.ToModel();
                    var nivoDimensions = Math.Max(nivoSettingsEntity.Width, nivoSettingsEntity.Height);

                    var sliderImageModelsForNivoSlider = 
                        sliderImages.Select(sliderImage => this.CreateSliderImageModel(sliderImage, (int)nivoDimensions)).ToList();

                    nivoModel.SliderImages = sliderImageModelsForNivoSlider;
                    nivoModel.SliderId = slider.Id;
                    nivoModel.SliderHtmlElementId = elementIdPrefix;
                    nivoModel.Settings = nivoSettingsModel;
                    nivoModel.Theme = ThemeHelper.GetPluginTheme(PluginNames.PluginSystemName);
                    
                    return this.GetSliderView(PluginNames.ViewNivoSlider, nivoModel);
                    #endregion

                case SliderType.Carousel3D:
                    #region Carousel3D

                    var carousel3DModel = new Carousel3DModel();
                    var carousel3DSettingsEntity = this.sliderService.GetCarousel3DSettingsBySliderId(slider.Id);
                    var carousel3DSettingsModel = carousel3DSettingsEntity.ToModel();

                    // Unlike the other two branches, Carousel 3D images are built without a
                    // dimension, so their pictures come from the single-argument overload below.
                    var sliderImageModelsForCarousel3D = sliderImages.Select(sliderImage => this.CreateSliderImageModel(sliderImage)).ToList();

                    carousel3DModel.SliderImages = sliderImageModelsForCarousel3D;
                    carousel3DModel.SliderId = slider.Id;
                    carousel3DModel.SliderHtmlElementId = elementIdPrefix;
                    carousel3DModel.Settings = carousel3DSettingsModel;
                    carousel3DModel.Theme = ThemeHelper.GetPluginTheme(PluginNames.PluginSystemName);
                    
                    return this.GetSliderView(PluginNames.ViewCarousel3DSlider, carousel3DModel);
                    #endregion

                default:
                    return this.Content(string.Empty);
            }
        }

        private ActionResult GetSliderView(string viewName, object model)
        {
            var pictureViewResult = this.View(viewName, model);
            // View() already put the model into the controller's ViewData. Replacing that
            // dictionary means the view sees only this model and none of the controller's other
            // ViewData entries, which is why the model is set again on the next line.
            pictureViewResult.ViewData = new ViewDataDictionary();
            pictureViewResult.ViewData.Model = model;

            return pictureViewResult;
        }

        public ActionResult WidgetSlider(string widgetZone)
        {
            var sliderWidgets = this.sliderService.GetSliderWidgetsByWidgetZone(widgetZone);

            if (sliderWidgets.Count > 0)
            {
                // Gathers one view result for each qualifying slider, so several sliders in the
                // same zone come back as one response.
                var result = new AggregateActionResultnorveRia();

                // Zero means the current route carries no category id; category-restricted sliders
                // are then skipped in the loop below.
                var categoryId = 0;
                if (this.Url.RequestContext.RouteData.Values.Keys.Contains(CategorySliderLocation.CategoryIdRouteDataKeyName))
                {
                    categoryId = Convert.ToInt32(this.Url.RequestContext.RouteData.Values[CategorySliderLocation.CategoryIdRouteDataKeyName].ToString());
                }

                foreach (var sliderWidget in sliderWidgets)
                {
                    bool renderSlider = false;
                    
                    var widgetSlider = this.sliderService.GetSliderById(sliderWidget.SliderId);

                    var sliderCategories = this.sliderService.GetAllSliderCategoryBySliderId(widgetSlider.Id);
                    // A slider linked to categories renders only on a matching category page,
                    // while one with no category links renders everywhere. For example, a slider
                    // linked to categories 3 and 7 shows for categoryId 7, but not for 5 and not
                    // on pages without a category id.
                    if (sliderCategories.Count > 0)
                    {
                        if (categoryId != 0)
                        {
                            renderSlider = sliderCategories.Any(sc => sc.CategoryId == categoryId);
                        }
                    }
                    else
                    {
                        renderSlider = true;
                    }

                    if (renderSlider)
                    {
                        // The id embeds both the widget id and the slider id, as in
                        // widget-slider-4-12, so the same slider placed by two widgets gets two
                        // distinct element ids.
                        var res = this.GetSliderData(widgetSlider, string.Format("widget-slider-{0}-{1}", sliderWidget.Id, widgetSlider.Id));
                        result.AddActionResult(res);
                    }
                }

                return result;
            }

            return this.Content(string.Empty);
        }

        public ActionResult CategorySlider(int categoryId, string systemName)
        {
            // Category id 0 counts as no category and returns nothing without querying.
            if (categoryId == 0)
            {
                return this.Content(string.Empty);
            }

            var sliderCategoryEntities = this.sliderService.GetAllSliderCategoryByCategoryId(categoryId);
            if (sliderCategoryEntities.Count == 0)
            {
                return this.Content(string.Empty);
            }

            // Without a system name, the slider from the first link is used, in whatever order the
            // service returns the links.
            if (string.IsNullOrEmpty(systemName))
            {
                var sliderId = sliderCategoryEntities[0].SliderId;

                var sliderEntity = this.sliderService.GetSliderById(sliderId);
                return this.GetSliderData(sliderEntity, string.Format("category-slider-{0}-{1}", categoryId, sliderEntity.Id));
            }

            // With a system name, the links are scanned in order and the first slider whose name
            // matches exactly (case-sensitive string equality) is rendered. No match gives empty
            // content.
            foreach (var sliderCategoryEntity in sliderCategoryEntities)
            {
                var sliderEntity = this.sliderService.GetSliderById(sliderCategoryEntity.SliderId);
                if (sliderEntity.SystemName == systemName)
                {
                    return this.GetSliderData(sliderEntity, string.Format("category-slider-{0}-{1}", categoryId, sliderEntity.Id));
                }
            }

            return this.Content(string.Empty);
        }

        /// <summary>
        /// Builds the view model for one image: the alt text, link URL and caption are localized
        /// through GetLocalized. The picture URL is requested with 0 as the size argument instead
        /// of a slider dimension.
        /// </summary>
        private SliderImageModel CreateSliderImageModel(SliderImage sliderImageEntity)
        {
            var sliderImageModel = new SliderImageModel();

            sliderImageModel.Alt = sliderImageEntity.GetLocalized(sliderImage => sliderImage.Alt);
            sliderImageModel.Url = sliderImageEntity.GetLocalized(sliderImage => sliderImage.Url);
            sliderImageModel.DisplayText = sliderImageEntity.GetLocalized(sliderImage => sliderImage.DisplayText);

            sliderImageModel.PicturePath = this.pictureService.GetPictureUrl(sliderImageEntity.PictureId, 0, true);

            return sliderImageModel;
        }
    }
}
