/*
 * Serves the admin pages for carousels: creating, editing, listing and deleting them, plus a grid
 * of each carousel's placements in widget zones, every placement with its own display order.
 * Actions load and save through the carousel service, convert between entities and models with
 * ToModel and ToEntity, and save one localized title per language after each insert or update.
 * Grid actions answer with Telerik GridModel JSON, and the placement actions answer with the
 * refreshed placement list of the carousel involved. The supported widget zones are fetched from
 * the install helper every time they are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using Telerik.Web.Mvc;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.JCarousel.Controllers
{

    #region Usings

    using ObneRia.Nop.Framework;
    using ObneRia.Nop.Plugins.JCarousel.Domain;
    using ObneRia.Nop.Plugins.JCarousel.Models;
    using ObneRia.Nop.Plugins.JCarousel.ModelMappings;
    using ObneRia.Nop.Plugins.JCarousel.Services;
    using System;
    using System.Linq;
    using System.Web.Mvc;
    using Telerik.Web.Mvc;

    #endregion Usings

    /// <summary>
    /// Besides this admin attribute, both Create actions, the Edit post and the two carousel delete
    /// actions also check the ManageSettings permission, and they return the access-denied view
    /// when that check fails.
    /// </summary>
    [AdminAuthorize]
    public class JCarouselAdminController : BaseNopController
    {
        #region Fields

        private readonly IPermissionService _permissionService;
        private readonly ILocalizationService _localizationService;
        private readonly IJCarouselService _jCarouselService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILanguageService _languageService;
        /// <summary>
        /// Default settings that fill the form for a new carousel.
        /// </summary>
        private readonly JCarouselDefaultSettings _jCarouselDefaultSettings;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Resolved from the engine and queried again on each get, so every SelectList built from
        /// it triggers a new call to the install helper.
        /// </summary>
        private IEnumerable<string> SupportedWidgetZones
        {
            get
            {
                return EngineContext.Current
                    .Resolve<IInstallHelper>()
                    .GetSupportedWidgetZones("ObneRia.Nop.Plugins.JCarousel");
            }
        }

        #endregion Properties

        #region Constructors

        public JCarouselAdminController(
            IPermissionService permissionService,
            ILocalizationService localizationService,
            IJCarouselService jCarouselService,
            ILocalizedEntityService localizedEntityService,
            ILanguageService languageService,
            JCarouselDefaultSettings jCarouselDefaultSettings)
        {
            this._permissionService = permissionService;
            this._localizationService = localizationService;
            this._jCarouselService = jCarouselService;
            this._localizedEntityService = localizedEntityService;
            this._languageService = languageService;
            this._jCarouselDefaultSettings = jCarouselDefaultSettings;
        }

        #endregion Constructors

        #region Methods

        #region CRUD

        public ActionResult Create()
        {
            // The permission check runs before any model is built, so a denied user gets nothing
            // but the access-denied view.
            if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return this.AccessDeniedView();
            }

            // The new form starts from the default settings; the data source and widget zone lists
            // are not part of those settings and are added after the mapping.
            var model = this._jCarouselDefaultSettings.ToModel();
            model.AvailableDataSourceTypes = this.GetAvailableDataSourceTypes();

            // Adds one locale entry per language so the view can offer a title field for each one.
            this.AddLocales(this._languageService, model.Locales);
            model.AddCarouselToWidget.SupportedWidgetZones = new SelectList(this.SupportedWidgetZones);

            return View(Constants.ViewAdminJCarouselCreate, model);
        }

        /// <summary>
        /// The attribute sets continueEditing from whether the "save-continue" button was the one
        /// posted.
        /// </summary>
        [HttpPost, FormValueExists("save", "save-continue", "continueEditing")]
        public ActionResult Create(JCarouselSettingsModel model, bool continueEditing)
        {
            if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return this.AccessDeniedView();
            }

            if (this.ModelState.IsValid)
            {
                var jCarousel = model.ToEntity();
                // The insert comes first so the entity has an Id before localized titles are saved
                // against it and before the redirect uses it.
                this._jCarouselService.InsertCarousel(jCarousel);

                this.UpdateLocales(jCarousel, model);

                this.SuccessNotification(this._localizationService.GetResource("ObneRia.JCarousel.Admin.Created"), true);

                if (!continueEditing)
                {
                    return RedirectToAction("List");
                }

                // Opens the edit page of the carousel that was just created, using the Id assigned
                // by the insert.
                return RedirectToAction("Edit", new { id = jCarousel.Id });
            }

            // On an invalid post the dropdown lists are not posted back, so both are rebuilt
            // before the form is shown again.
            model.AvailableDataSourceTypes = this.GetAvailableDataSourceTypes();
            model.AddCarouselToWidget.SupportedWidgetZones = new SelectList(this.SupportedWidgetZones);

            return View(Constants.ViewAdminJCarouselCreate, model);
        }

        public ActionResult Edit(int id)
        {
            var carousel = this._jCarouselService.GetCarouselById(id);
            var model = carousel.ToModel();
            model.AvailableDataSourceTypes = this.GetAvailableDataSourceTypes();
            model.AddCarouselToWidget.SupportedWidgetZones = new SelectList(this.SupportedWidgetZones);

            this.AddLocales(
                this._languageService,
                model.Locales,
                (locale, languageId) =>
                {
                    // Asks for the stored title only, with no fallback to the default title, so a
                    // language with no saved title shows an empty field.
                    locale.Title = carousel.GetLocalized(x => x.Title, languageId, false, false);
                });

            return View(Constants.ViewAdminJCarouselEdit, model);
        }

        [HttpPost, FormValueExists("save", "save-continue", "continueEditing")]
        public ActionResult Edit(JCarouselSettingsModel model, bool continueEditing)
        {
            if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return this.AccessDeniedView();
            }

            // Unlike the GET action, the post checks for a missing carousel and stops with an
            // exception.
            var carousel = this._jCarouselService.GetCarouselById(model.Id);
            if (carousel == null)
            {
                throw new ArgumentException("No carousel found with the specified id");
            }

            // Copies the posted values onto the loaded entity instead of building a new one, so
            // the existing Id stays in place.
            carousel = model.ToEntity(carousel);

            this._jCarouselService.UpdateCarousel(carousel);

            // Titles are saved after the update, one per posted language.
            this.UpdateLocales(carousel, model);

            this.SuccessNotification(_localizationService.GetResource("ObneRia.JCarousel.Admin.Edited"), true);

            if (!continueEditing)
            {
                return RedirectToAction("List");
            }

            return RedirectToAction("Edit", new { id = model.Id });
        }

        public ActionResult List()
        {
            var model = this.PrepareListModel();

            return View(Constants.ViewAdminCarouselList, model);
        }

        [GridAction(EnableCustomBinding = true), HttpPost]
        public ActionResult List(GridCommand command)
        {
            // Builds the same full list as the GET action and returns all of it as grid JSON.
            var model = this.PrepareListModel();

            return new JsonResult
            {
                Data = model
            };
        }

        /// <summary>
        /// Answers POST requests for the "Delete" action name even though the method is named
        /// DeleteConfirmed.
        /// </summary>
        [ActionName("Delete"), HttpPost]
        public ActionResult DeleteConfirmed(int id)
        {
            if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return this.AccessDeniedView();
            }

            var carousel = this._jCarouselService.GetCarouselById(id);
            this._jCarouselService.DeleteCarousel(carousel);

            // The success message is shown on the list page that follows the redirect.
            this.SuccessNotification(this._localizationService.GetResource("ObneRia.JCarousel.Admin.Deleted"), true);

            return RedirectToAction("List");
        }

        #endregion CRUD

        [GridAction(EnableCustomBinding = true)]
        public ActionResult CarouselDelete(int id, GridCommand command)
        {
            if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return this.AccessDeniedView();
            }

            var carousel = this._jCarouselService.GetCarouselById(id);

            this._jCarouselService.DeleteCarousel(carousel);

            // After deleting, calls the list action so the grid gets refreshed data without the
            // removed row.
            return this.List(command);
        }

        /// <summary>
        /// For each carousel, maps it to a model, puts the localized name in place of the data
        /// source key, and attaches its widget placements. This makes one placement query per
        /// carousel.
        /// </summary>
        private GridModel<JCarouselSettingsModel> PrepareListModel()
        {
            var jCarousels = _jCarouselService.GetAllCarousels();
            var allModels = new List<JCarouselSettingsModel>();

            foreach (var jCarousel in jCarousels)
            {
                var model = jCarousel.ToModel();

                // The stored key is replaced by display text, so these models are only for showing
                // in the grid and not for saving.
                model.DataSourceType = JCarouselDataSourceTypes.GetLocalized(model.DataSourceType, this._localizationService);

                var carouselToWidgets = this._jCarouselService.GetCarouselWidgetsByCarouselId(jCarousel.Id);
                var widgetModels = new List<JCarouselToWidgetModel>();

                foreach (var carouselToWidget in carouselToWidgets)
                {
                    var widgetModel = this.PrepareJCarouselToWidgetModel(carouselToWidget);

                    widgetModels.Add(widgetModel);
                }

                model.Widgets = widgetModels;


                allModels.Add(model);
            }

            // Total is the number of rows returned; for example, three carousels give Total 3.
            return new GridModel<JCarouselSettingsModel>
            {
                Data = allModels,
                Total = allModels.Count()
            };
        }

        #region Locales

        [NonAction]
        private void UpdateLocales(Carousel jCarousel, JCarouselSettingsModel model)
        {
            foreach (var locale in model.Locales)
            {
                // Saves one title per posted language, empty ones included.
                this._localizedEntityService.SaveLocalizedValue(jCarousel, x => x.Title, locale.Title, locale.LanguageId);
            }
        }

        #endregion Locales

        private IList<SelectListItem> GetAvailableDataSourceTypes()
        {
            // The values are the stored keys, and their order here is the order of the dropdown.
            var types = new List<string>
            {
                "HomePageFeaturedProducts", 
                "BestSellersProducts",
                "RecentlyAddedProducts",
                "RecentlyViewedProducts",
                "RelatedProducts",
                "AlsoPurchasedProducts",
                "ProductsFromTheSameCategory",
                "CategoryFeaturedProducts",
                "ManufacturerFeaturedProducts",
                "Manufacturers",
                "SiblingCategories",
                "CustomDataSource"
            };

            return types.Select(dataSource =>
            {
                return new SelectListItem
                {
                    Text = JCarouselDataSourceTypes.GetLocalized(dataSource, this._localizationService),
                    Value = dataSource
                };
            }).ToList();
        }

        #endregion Methods

        /// <summary>
        /// Returns every placement of one carousel as grid JSON, with Total equal to the number of
        /// placements.
        /// </summary>
        [HttpPost, GridAction(EnableCustomBinding = true)]
        public ActionResult JCarouselToWidgetList(GridCommand command, int carouselId)
        {
            var jCarouselToWidgets = this._jCarouselService.GetCarouselWidgetsByCarouselId(carouselId);
            var gridModels = new List<JCarouselToWidgetModel>();

            foreach (var jCarouselToWidget in jCarouselToWidgets)
            {
                var jCarouselToWidgetModel = this.PrepareJCarouselToWidgetModel(jCarouselToWidget);

                gridModels.Add(jCarouselToWidgetModel);
            }

            var gridModel = new GridModel<JCarouselToWidgetModel>
            {
                Data = gridModels,
                Total = gridModels.Count
            };

            return new JsonResult
            {
                Data = gridModel
            };
        }
        [GridAction(EnableCustomBinding = true)]
        public ActionResult JCarouselToWidgetUpdate(JCarouselToWidgetModel model, GridCommand command )
        {
            // A missing placement id stops the update with an exception.
            var jCarouselToWidget = this._jCarouselService.GetCarouselWidgetById(model.Id);
            if (jCarouselToWidget == null)
            {
                throw new ArgumentException("JCarousel to widget mapping was not found with the given id");
            }

            // Only DisplayOrder is taken from the posted row; the stored widget zone and carousel
            // stay as they were.
            jCarouselToWidget.DisplayOrder = model.DisplayOrder;

            this._jCarouselService.UpdateCarouselWidget(jCarouselToWidget);

            // Answers with the refreshed placements of the carousel that owns the updated row.
            return this.JCarouselToWidgetList(command, jCarouselToWidget.CarouselId);
        }

        [GridAction(EnableCustomBinding = true)]
        public ActionResult JCarouselToWidgetDelete(int id, GridCommand command)
        {
            var jcarouselToWidget = this._jCarouselService.GetCarouselWidgetById(id);
            if (jcarouselToWidget == null)
            {
                throw new ArgumentException("No JCarousel to widget zone mapping found with the specified id");
            }

            this._jCarouselService.DeleteCarouselWidget(jcarouselToWidget);

            // Uses the CarouselId of the entity loaded before the delete, so the list still shows
            // the right carousel afterwards.
            return this.JCarouselToWidgetList(command, jcarouselToWidget.CarouselId);
        }

        /// <summary>
        /// Adds a placement from plain parameters. A carouselId of 0 throws ArgumentException, a
        /// null or empty widgetZone throws ArgumentNullException, and displayOrder accepts any
        /// integer. On success it answers with JSON carrying Result true.
        /// </summary>
        public ActionResult JCarouselToWidgetAdd(int carouselId, string widgetZone, int displayOrder)
        {
            if (carouselId == 0)
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrEmpty(widgetZone))
            {
                throw new ArgumentNullException("widgetZone");
            }

            var jCarouselToWidget = new CarouselWidget()
            {
                CarouselId = carouselId,
                WidgetZone = widgetZone,
                DisplayOrder = displayOrder
            };
            this._jCarouselService.InsertCarouselWidget(jCarouselToWidget);

            return this.Json(new { Result = true });
        }

        /// <summary>
        /// Each row model gets its own zone SelectList, so building the grid calls the install
        /// helper once per placement.
        /// </summary>
        private JCarouselToWidgetModel PrepareJCarouselToWidgetModel(CarouselWidget carouselToWidget)
        {
            return new JCarouselToWidgetModel()
            {                
                Id = carouselToWidget.Id,                
                WidgetZone = carouselToWidget.WidgetZone,                
                DisplayOrder = carouselToWidget.DisplayOrder,
                SupportedWidgetZones = new SelectList(this.SupportedWidgetZones)
            };
        }        
    }
}
