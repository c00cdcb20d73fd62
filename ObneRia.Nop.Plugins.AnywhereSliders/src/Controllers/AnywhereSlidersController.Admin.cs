/*
 * Adds the admin actions for sliders to the partial controller and uses the sliderService and
 * pictureService fields set through its two-argument constructor. Each POST that changes data
 * redirects back to the slider's Edit page, or to List when the slider or item is missing, so the
 * page is always loaded again from the store. A slider keeps one settings record for its type.
 * EnsureSettings creates it with defaults after create, after edit and before settings are saved,
 * so the settings POST always finds a record to update. Images go through SavePicture for uploads
 * and through AddLocales and SaveLocales for one set of texts per language.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Mappings;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;
using ObneRia.Nop.Plugins.AnywhereSliders.MVC;
using ObneRia.Nop.Plugins.AnywhereSliders.Services;
using PublicSliderImageModel = ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.SliderImageModel;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Controllers
{
    /// <summary>
    /// The admin pages of the menu item "Sliders": the sliders, each with its images, its type's
    /// settings, its widget zones and its categories.
    /// </summary>
    public partial class AnywhereSlidersController
    {
        /// <summary>
        /// These four services are set only by the six-argument constructor below.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILocalizedEntityService localizedEntityService;
        private readonly ICategoryService categoryService;
        private readonly IInstallHelper installHelper;

        /// <summary>
        /// sliderService and pictureService are handed on to the two-argument constructor, which
        /// sets the fields used throughout these actions.
        /// </summary>
        public AnywhereSlidersController(ISliderService sliderService, IPictureService pictureService, ILanguageService languageService,
            ILocalizedEntityService localizedEntityService, ICategoryService categoryService, IInstallHelper installHelper)
            : this(sliderService, pictureService)
        {
            this.languageService = languageService;
            this.localizedEntityService = localizedEntityService;
            this.categoryService = categoryService;
            this.installHelper = installHelper;
        }

        /// <summary>
        /// The picture at the given size; its other values as the one-argument overload gives them.
        /// </summary>
        private PublicSliderImageModel CreateSliderImageModel(SliderImage sliderImageEntity, int pictureSize)
        {
            var sliderImageModel = this.CreateSliderImageModel(sliderImageEntity);
            // PicturePath is set after the base model is built, so the sized URL replaces whatever
            // value the base model had.
            sliderImageModel.PicturePath = this.pictureService.GetPictureUrl(sliderImageEntity.PictureId, pictureSize, true);

            return sliderImageModel;
        }

        public ActionResult List()
        {
            // Only the id, system name and type of each slider are copied for the list.
            var sliders = this.sliderService.GetAllSliders()
                .Select(s => new SliderModel { Id = s.Id, SystemName = s.SystemName, SliderType = s.SliderType }).ToList();

            return this.View(PluginNames.ViewAdminSlidersList, sliders);
        }

        public ActionResult Create()
        {
            return this.View(PluginNames.ViewAdminSlidersCreate, new SliderModel());
        }

        [HttpPost, AdminAuthorize]
        public ActionResult Create(SliderModel model)
        {
            // On invalid input the form is shown again with the posted values, and nothing is
            // stored.
            if (!this.ModelState.IsValid)
            {
                return this.View(PluginNames.ViewAdminSlidersCreate, model);
            }

            var slider = new Slider { SystemName = model.SystemName, SliderType = model.SliderType };
            this.sliderService.InsertSlider(slider);
            // EnsureSettings and the redirect read slider.Id, so both come after InsertSlider has
            // stored the slider.
            this.EnsureSettings(slider);

            return this.RedirectToAction("Edit", new { id = slider.Id });
        }

        public ActionResult Edit(int id)
        {
            var slider = this.sliderService.GetSliderById(id);
            // An unknown id leads back to the list rather than to an error page.
            if (slider == null)
            {
                return this.RedirectToAction("List");
            }

            return this.EditView(new SliderModel { Id = slider.Id, SystemName = slider.SystemName, SliderType = slider.SliderType });
        }

        [HttpPost, AdminAuthorize]
        public ActionResult Edit(SliderModel model)
        {
            // The slider is loaded before validation, so an unknown id goes to the list even when
            // the form is invalid.
            var slider = this.sliderService.GetSliderById(model.Id);
            if (slider == null)
            {
                return this.RedirectToAction("List");
            }

            if (!this.ModelState.IsValid)
            {
                return this.EditView(model);
            }

            slider.SystemName = model.SystemName;
            // Settings of the old type are left in place. For example, a Nivo slider changed to
            // Carousel2D keeps its Nivo settings and, through EnsureSettings, gains default
            // carousel settings.
            slider.SliderType = model.SliderType;
            this.sliderService.UpdateSlider(slider);
            this.EnsureSettings(slider);

            return this.RedirectToAction("Edit", new { id = slider.Id });
        }

        /// <summary>
        /// The slider's form with its images, widget zones (and the form adding one) and categories.
        /// </summary>
        private ActionResult EditView(SliderModel model)
        {
            // Each image goes through CreateAdminSliderImageModel, which also loads its texts for
            // every language, so the work grows with images times languages.
            this.ViewData["SliderImages"] = this.sliderService.GetAllSliderImages(model.Id).Select(this.CreateAdminSliderImageModel).ToList();
            this.ViewData["SliderWidgets"] = this.sliderService.GetSliderWidgetsBySliderId(model.Id)
                .Select(w => new SliderToWidgetModel { Id = w.Id, WidgetZone = w.WidgetZone, DisplayOrder = w.DisplayOrder }).ToList();
            // The form for a new zone starts empty; its zone choices are the zones that
            // installHelper returns for this plugin's folder.
            this.ViewData["NewSliderWidget"] = new SliderToWidgetModel
            {
                SupportedWidgetZones = new SelectList(this.installHelper.GetSupportedWidgetZones(PluginNames.PluginFolderName))
            };
            this.ViewData["SliderCategories"] = this.sliderService.GetAllSliderCategoryBySliderId(model.Id)
                .Select(c => new SliderCategoryModel { Id = c.Id, SliderId = c.SliderId, CategoryId = c.CategoryId, Category = this.CategoryName(c.CategoryId) }).ToList();
            // Parent id 0 starts the walk at the top-level categories.
            this.ViewData["Categories"] = new SelectList(this.AllCategories(0), "Id", "Name");

            return this.View(PluginNames.ViewAdminSlidersEdit, model);
        }

        private string CategoryName(int categoryId)
        {
            var category = this.categoryService.GetCategoryById(categoryId);
            return category == null ? string.Empty : category.Name;
        }

        private IEnumerable<Category> AllCategories(int parentCategoryId)
        {
            // Depth-first: each category comes just before its own subcategories. For top-level A
            // with child A1 and top-level B, the order is A, A1, B. The walk runs lazily when the
            // SelectList enumerates it.
            return this.categoryService.GetAllCategoriesByParentCategoryId(parentCategoryId, true)
                .SelectMany(c => new[] { c }.Concat(this.AllCategories(c.Id)));
        }

        [HttpPost, AdminAuthorize]
        public ActionResult Delete(int id)
        {
            var slider = this.sliderService.GetSliderById(id);
            // An unknown id deletes nothing and still returns to the list.
            if (slider != null)
            {
                this.sliderService.DeleteSlider(slider);
            }

            return this.RedirectToAction("List");
        }

        /// <summary>
        /// A slider has the settings of its type from the start, with their defaults.
        /// </summary>
        private void EnsureSettings(Slider slider)
        {
            // A new SliderSettingsModel supplies the default values for every slider type.
            var defaults = new SliderSettingsModel();
            // A SliderType outside the three cases below creates no settings.
            switch ((SliderType)slider.SliderType)
            {
                case SliderType.Carousel2D:
                    // Defaults are written only when no record exists, so the later calls from
                    // Edit and from the settings POST never overwrite saved values.
                    if (this.sliderService.GetCarouselSettingsBySliderId(slider.Id) == null)
                    {
                        // The new entity already carries the slider's id when the defaults are
                        // mapped onto it.
                        this.sliderService.SaveCarouselSettings(defaults.CarouselSettingsModel.ToEntity(new CarouselSettings { SliderId = slider.Id }));
                    }

                    break;
                case SliderType.Carousel3D:
                    if (this.sliderService.GetCarousel3DSettingsBySliderId(slider.Id) == null)
                    {
                        this.sliderService.SaveCarousel3DSettings(defaults.Carousel3DSettingsModel.ToEntity(new Carousel3DSettings { SliderId = slider.Id }));
                    }

                    break;
                case SliderType.Nivo:
                    if (this.sliderService.GetNivoSettingsBySliderId(slider.Id) == null)
                    {
                        this.sliderService.SaveNivoSettings(defaults.NivoSettingsModel.ToEntity(new NivoSettings { SliderId = slider.Id }));
                    }

                    break;
            }
        }

        /// <summary>
        /// The settings of the slider's type (the view shows that part of the model).
        /// </summary>
        public ActionResult SliderSettings(int id)
        {
            var slider = this.sliderService.GetSliderById(id);
            if (slider == null)
            {
                return this.RedirectToAction("List");
            }

            var model = new SliderSettingsModel();
            // All three settings records are loaded whatever the slider's type. A missing record
            // leaves that section at the defaults of the new model, so every section has values.
            var carouselSettings = this.sliderService.GetCarouselSettingsBySliderId(id);
            var carousel3DSettings = this.sliderService.GetCarousel3DSettingsBySliderId(id);
            var nivoSettings = this.sliderService.GetNivoSettingsBySliderId(id);
            model.CarouselSettingsModel = carouselSettings != null ? carouselSettings.ToModel() : model.CarouselSettingsModel;
            model.Carousel3DSettingsModel = carousel3DSettings != null ? carousel3DSettings.ToModel() : model.Carousel3DSettingsModel;
            model.NivoSettingsModel = nivoSettings != null ? nivoSettings.ToModel() : model.NivoSettingsModel;
            // The slider entity itself reaches the view through ViewData, next to the settings
            // model.
            this.ViewData["Slider"] = slider;

            return this.View(PluginNames.ViewAdminSlidersSettings, model);
        }

        [HttpPost, AdminAuthorize]
        public ActionResult SliderSettings(int id, SliderSettingsModel model)
        {
            var slider = this.sliderService.GetSliderById(id);
            if (slider == null)
            {
                return this.RedirectToAction("List");
            }

            // Running EnsureSettings first means the lookup in each case below finds a record for
            // the slider's type.
            this.EnsureSettings(slider);
            switch ((SliderType)slider.SliderType)
            {
                case SliderType.Carousel2D:
                    var carouselSettings = this.sliderService.GetCarouselSettingsBySliderId(id);
                    // Copying the stored record's Id into the posted model keeps the entity's key
                    // unchanged when ToEntity maps the model onto it, whatever Id the form posted.
                    model.CarouselSettingsModel.Id = carouselSettings.Id;
                    this.sliderService.SaveCarouselSettings(model.CarouselSettingsModel.ToEntity(carouselSettings));
                    break;
                case SliderType.Carousel3D:
                    var carousel3DSettings = this.sliderService.GetCarousel3DSettingsBySliderId(id);
                    model.Carousel3DSettingsModel.Id = carousel3DSettings.Id;
                    this.sliderService.SaveCarousel3DSettings(model.Carousel3DSettingsModel.ToEntity(carousel3DSettings));
                    break;
                case SliderType.Nivo:
                    var nivoSettings = this.sliderService.GetNivoSettingsBySliderId(id);
                    model.NivoSettingsModel.Id = nivoSettings.Id;
                    this.sliderService.SaveNivoSettings(model.NivoSettingsModel.ToEntity(nivoSettings));
                    break;
            }

            // After saving, the GET action loads the settings again from the store.
            return this.RedirectToAction("SliderSettings", new { id });
        }

        public ActionResult CreateSliderImage(int sliderId)
        {
            var model = new SliderImageModel { SliderId = sliderId };
            // With no image, AddLocales adds one empty set of texts per language, so the form has
            // fields for each language.
            this.AddLocales(model, null);

            return this.View(PluginNames.ViewAdminSliderImageCreate, model);
        }

        [HttpPost, AdminAuthorize]
        public ActionResult CreateSliderImage(SliderImageModel model, HttpPostedFileBase picture)
        {
            // The slider is checked before validation, so images can only be added to an existing
            // slider.
            if (this.sliderService.GetSliderById(model.SliderId) == null)
            {
                return this.RedirectToAction("List");
            }

            if (!this.ModelState.IsValid)
            {
                return this.View(PluginNames.ViewAdminSliderImageCreate, model);
            }

            var sliderImage = model.ToEntity(new SliderImage());
            // The picture is stored first, so the new image row already holds its PictureId.
            sliderImage.PictureId = this.SavePicture(picture, model.PictureId);
            this.sliderService.InsertSliderImage(sliderImage);
            // The texts are saved after InsertSliderImage, so the image is stored before its
            // localized values are.
            this.SaveLocales(sliderImage, model);

            return this.RedirectToAction("Edit", new { id = sliderImage.SliderId });
        }

        public ActionResult EditSliderImage(int id)
        {
            var sliderImage = this.sliderService.GetSliderImageById(id);
            if (sliderImage == null)
            {
                return this.RedirectToAction("List");
            }

            return this.View(PluginNames.ViewAdminSliderImageEdit, this.CreateAdminSliderImageModel(sliderImage));
        }

        [HttpPost, AdminAuthorize]
        public ActionResult EditSliderImage(SliderImageModel model, HttpPostedFileBase picture)
        {
            var sliderImage = this.sliderService.GetSliderImageById(model.Id);
            if (sliderImage == null)
            {
                return this.RedirectToAction("List");
            }

            if (!this.ModelState.IsValid)
            {
                // The posted model has no picture URL, so it is rebuilt from the posted PictureId;
                // a file uploaded with an invalid form is not kept.
                model.PictureUrl = this.pictureService.GetPictureUrl(model.PictureId, 0, true);
                return this.View(PluginNames.ViewAdminSliderImageEdit, model);
            }

            var sliderId = sliderImage.SliderId;
            model.ToEntity(sliderImage);
            // ToEntity may copy a posted SliderId onto the entity; restoring the stored value
            // keeps the image on its own slider.
            sliderImage.SliderId = sliderId;
            // Without an upload, the posted PictureId is kept.
            sliderImage.PictureId = this.SavePicture(picture, model.PictureId);
            this.sliderService.UpdateSliderImage(sliderImage);
            this.SaveLocales(sliderImage, model);

            return this.RedirectToAction("Edit", new { id = sliderId });
        }

        [HttpPost, AdminAuthorize]
        public ActionResult DeleteSliderImage(int id)
        {
            var sliderImage = this.sliderService.GetSliderImageById(id);
            if (sliderImage == null)
            {
                return this.RedirectToAction("List");
            }

            this.sliderService.DeleteSliderImage(sliderImage);

            // The entity is still in memory after the delete, so its SliderId can choose the page
            // to return to.
            return this.RedirectToAction("Edit", new { id = sliderImage.SliderId });
        }

        private SliderImageModel CreateAdminSliderImageModel(SliderImage sliderImage)
        {
            var model = sliderImage.ToModel();
            model.PictureUrl = this.pictureService.GetPictureUrl(sliderImage.PictureId, 0, true);
            this.AddLocales(model, sliderImage);

            return model;
        }

        /// <summary>
        /// One set of localized values per language, with the image's own ones where it has them.
        /// </summary>
        private void AddLocales(SliderImageModel model, SliderImage sliderImage)
        {
            // Each language gets one entry, in the order GetAllLanguages returns them.
            foreach (var language in this.languageService.GetAllLanguages(true))
            {
                model.Locales.Add(new SliderImageLocalizedModel
                {
                    LanguageId = language.Id,
                    DisplayText = sliderImage == null ? null : sliderImage.GetLocalized(x => x.DisplayText, language.Id, false, false),
                    Url = sliderImage == null ? null : sliderImage.GetLocalized(x => x.Url, language.Id, false, false),
                    Alt = sliderImage == null ? null : sliderImage.GetLocalized(x => x.Alt, language.Id, false, false)
                });
            }
        }

        private void SaveLocales(SliderImage sliderImage, SliderImageModel model)
        {
            // Each language entry saves three values: DisplayText, Url and Alt.
            foreach (var local in model.Locales)
            {
                this.localizedEntityService.SaveLocalizedValue(sliderImage, x => x.DisplayText, local.DisplayText, local.LanguageId);
                this.localizedEntityService.SaveLocalizedValue(sliderImage, x => x.Url, local.Url, local.LanguageId);
                this.localizedEntityService.SaveLocalizedValue(sliderImage, x => x.Alt, local.Alt, local.LanguageId);
            }
        }

        /// <summary>
        /// An uploaded picture replaces the one the image had.
        /// </summary>
        private int SavePicture(HttpPostedFileBase picture, int pictureId)
        {
            // No file, or an empty one, keeps the given id. For example, editing an image without
            // choosing a file keeps its picture.
            if (picture == null || picture.ContentLength == 0)
            {
                return pictureId;
            }

            // The buffer is sized by ContentLength, which is greater than zero here.
            var binary = new byte[picture.ContentLength];
            picture.InputStream.Read(binary, 0, binary.Length);

            // The new picture's id is returned; the old picture is not deleted here.
            return this.pictureService.InsertPicture(binary, picture.ContentType, Path.GetFileNameWithoutExtension(picture.FileName), true).Id;
        }

        [HttpPost, AdminAuthorize]
        public ActionResult AddSliderWidget(int sliderId, SliderToWidgetModel model)
        {
            // A missing slider or an empty zone adds nothing. A zone already on the slider is not
            // checked, so it can be added twice.
            if (this.sliderService.GetSliderById(sliderId) != null && !string.IsNullOrEmpty(model.WidgetZone))
            {
                this.sliderService.InsertSliderWidget(new SliderWidget { SliderId = sliderId, WidgetZone = model.WidgetZone, DisplayOrder = model.DisplayOrder });
            }

            return this.RedirectToAction("Edit", new { id = sliderId });
        }

        [HttpPost, AdminAuthorize]
        public ActionResult DeleteSliderWidget(int id)
        {
            var sliderWidget = this.sliderService.GetSliderWidgetById(id);
            if (sliderWidget == null)
            {
                return this.RedirectToAction("List");
            }

            this.sliderService.DeleteSliderWidget(sliderWidget);

            return this.RedirectToAction("Edit", new { id = sliderWidget.SliderId });
        }

        [HttpPost, AdminAuthorize]
        public ActionResult AddSliderCategory(SliderCategoryModel model)
        {
            // Both the slider and the category must exist. A category already on the slider is not
            // checked, so it can be added twice.
            if (this.sliderService.GetSliderById(model.SliderId) != null && this.categoryService.GetCategoryById(model.CategoryId) != null)
            {
                this.sliderService.InsertSliderCategory(new SliderCategory { SliderId = model.SliderId, CategoryId = model.CategoryId });
            }

            return this.RedirectToAction("Edit", new { id = model.SliderId });
        }

        [HttpPost, AdminAuthorize]
        public ActionResult DeleteSliderCategory(int id)
        {
            var sliderCategory = this.sliderService.GetSliderCategoryById(id);
            if (sliderCategory == null)
            {
                return this.RedirectToAction("List");
            }

            this.sliderService.DeleteSliderCategory(sliderCategory);

            // The deleted row's SliderId, still in memory, leads back to its slider's Edit page.
            return this.RedirectToAction("Edit", new { id = sliderCategory.SliderId });
        }
    }
}
