/*
 * Serves the admin pages of the carousel plugin: a general settings page, create and edit forms
 * for carousels, a paged list and two delete endpoints. GET actions build view models from stored
 * carousels or settings and fill select lists for data sources and widget zones. POST actions
 * check ModelState, map the model onto a Carousel entity with ToEntity, and save it through
 * IJCarouselService. Localized titles are saved only after that, against the saved entity. The
 * injected WidgetSettings is shared state: the settings page both reads and appends to its active
 * widget list.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Web.Framework.Models.Extensions;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Plugins.JCarousel.Domain;
using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;
using ObneRia.Nop.Plugins.JCarousel.Models;
using ObneRia.Nop.Plugins.JCarousel.Services;
using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Controllers
{
    /// <summary>
    /// Access is gated by the plugin-management admin authorization attribute, keyed to the
    /// plugin's system name.
    /// </summary>
    [ManagePluginsAdminAuthorize("ObneRia.Nop.Plugins.JCarousel", false)]
    public class JCarouselAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly ILocalizationService _localizationService;

        private readonly IJCarouselService _jCarouselService;

        private readonly ILocalizedEntityService _localizedEntityService;

        private readonly ILanguageService _languageService;

        private readonly ISettingService _settingService;

        /// <summary>
        /// Its ActiveWidgetSystemNames list decides whether the plugin's widget is active; the
        /// settings actions read it and add the plugin's system name to it.
        /// </summary>
        private readonly WidgetSettings _widgetSettings;

        /// <summary>
        /// Default per-carousel settings, used only to seed the Create form.
        /// </summary>
        private readonly JCarouselEntitySettings _defaultJCarouselEntitySettings;

        #endregion

        #region Constructors

        public JCarouselAdminController(ILocalizationService localizationService,
            IJCarouselService jCarouselService,
            ILocalizedEntityService localizedEntityService,
            ILanguageService languageService,
            IStoreService storeService,
            IStoreMappingService storeMappingService,
            ISettingService settingService,
            WidgetSettings widgetSettings,
            JCarouselEntitySettings defaultJCarouselEntitySettings)
        {
            this._localizationService = localizationService;
            this._jCarouselService = jCarouselService;
            this._localizedEntityService = localizedEntityService;
            this._languageService = languageService;
            this._settingService = settingService;
            this._widgetSettings = widgetSettings;
            this._defaultJCarouselEntitySettings = defaultJCarouselEntitySettings;
        }

        #endregion

        #region General settings
        /// <summary>
        /// Loads the general settings for the active store scope. The displayed Enable is true only
        /// when the stored flag is set and the plugin's system name is also in the active widget
        /// list. For example, a stored Enable of true with the name missing from that list shows
        /// the box unchecked.
        /// </summary>
        public async Task<ActionResult> Settings()
        {
            var activeStoreScopeConfiguration = await base.StoreContext.GetActiveStoreScopeConfigurationAsync();
            var settings = await this._settingService.LoadSettingAsync<JCarouselGeneralSettings>(activeStoreScopeConfiguration);
            var model = settings.ToModel();
            model.ActiveStoreScopeConfiguration = activeStoreScopeConfiguration;
            model.Enable = model.Enable && this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.JCarousel");

            // The per-store override flag is looked up only when a specific store is chosen (scope
            // above 0); at scope 0 it keeps its default.
            if (activeStoreScopeConfiguration > 0)
            {
                var storeScopeSettingsHelper = new StoreScopeSettingsHelper<JCarouselGeneralSettings>(
                    generalSettings: settings,
                    storeScope: activeStoreScopeConfiguration,
                    settingService: this._settingService);

                model.Enable_OverrideForStore = await storeScopeSettingsHelper.SettingExistsAsync(x => x.Enable);
            }

            model.IsTrialVersion = false;

            return this.View(Views.Settings, model);
        }

        /// <summary>
        /// Checking Enable adds the system name to the active widget list and persists
        /// WidgetSettings; the Contains test keeps the name from being added twice.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Settings(JCarouselGeneralSettingsModel model)
        {
            if (model.Enable && !this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.JCarousel"))
            {
                this._widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.JCarousel");
                await this._settingService.SaveSettingAsync(this._widgetSettings);
            }

            var activeStoreScopeConfiguration = await base.StoreContext.GetActiveStoreScopeConfigurationAsync();
            var generalSettings = model.ToEntity();

            var storeScopeSettingsHelper = new StoreScopeSettingsHelper<JCarouselGeneralSettings>(
                    generalSettings: generalSettings,
                    storeScope: activeStoreScopeConfiguration,
                    settingService: this._settingService);

            // Enable is the only key passed to the helper, together with the override flag from
            // the form, so no other general setting is written here.
            await storeScopeSettingsHelper.SaveStoreSettingAsync(
                overrideSetting: model.Enable_OverrideForStore,
                settingKeySelector: x => x.Enable);

            // Clearing the settings cache makes the redirected GET read the values just saved
            // rather than cached ones.
            await this._settingService.ClearCacheAsync();

            base.SuccessNotification(await this._localizationService.GetResourceAsync("Admin.Configuration.Updated"));

            // Redirecting after the POST keeps a browser refresh from resubmitting the form.
            return this.RedirectToAction(nameof(Settings));
        }
        #endregion

        #region Methods

        #region Create / Edit / Delete

        /// <summary>
        /// Builds an empty form from the default entity settings, with one locale entry per
        /// language and select lists of data sources and widget zones.
        /// </summary>
        public async Task<IActionResult> Create()
        {
            var model = new JCarouselSettingsModel
            {
                AvailableDataSourceTypes = await this.GetAvailableDataSourceTypesAsync(),
                JCarouselEntitySettings = this._defaultJCarouselEntitySettings.ToModel()
            };

            //locales
            await this.AddLocalesAsync(this._languageService, model.Locales);
            model.AddCarouselToWidget.SupportedWidgetZones = new SelectList(await GetSupportedWidgetZonesAsync());
            model.IsTrialVersion = false;

            return this.View(Views.Create, model);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<ActionResult> Create(JCarouselSettingsModel model, bool continueEditing)
        {
            // On invalid input nothing is saved, and the form is shown again with the data source
            // list rebuilt.
            if (this.ModelState.IsValid)
            {
                var entity = model.ToEntity();
                // The insert must come before the locale update and the Edit redirect, because
                // both rely on the saved entity and its Id.
                await this._jCarouselService.InsertCarouselAsync(entity);

                //locales
                await this.UpdateLocalesAsync(entity, model);

                base.SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.JCarousel.Admin.Created"));

                // continueEditing is bound from the "save-continue" submit button through
                // ParameterBasedOnFormName; when true, the user returns to the Edit page of the
                // new carousel instead of the list.
                if (continueEditing)
                {
                    this.SaveSelectedTabName("", true);
                    return this.RedirectToAction(Views.Edit, new { id = entity.Id });
                }

                return this.RedirectToAction(Views.List);
            }

            // If we got this far, something failed, redisplay form
            model.AvailableDataSourceTypes = await this.GetAvailableDataSourceTypesAsync();

            return this.View(Views.Create, model);
        }

        /// <summary>
        /// A missing id yields a not-found response.
        /// </summary>
        public async Task<IActionResult> Edit(int id)
        {
            var carousel = await this._jCarouselService.GetCarouselByIdAsync(id);

            if (carousel is null)
            {
                return this.NotFound();
            }

            var model = carousel.ToModel();
            model.AvailableDataSourceTypes = await this.GetAvailableDataSourceTypesAsync();
            model.AddCarouselToWidget.SupportedWidgetZones = new SelectList(await GetSupportedWidgetZonesAsync());

            // AddLocalesAsync creates one locale entry per language and runs this callback for
            // each. Both flags are false, so a language with no saved title is not filled in from
            // the default title.
            await this.AddLocalesAsync(this._languageService, model.Locales, async (locale, languageId) =>
            {
                locale.Title = await this.LocalizationService
                    .GetLocalizedAsync(carousel, entity => entity.Title, languageId, false, false);
            });

            // The product mapping sub-model carries only the carousel id; the mapped items are not
            // loaded here.
            model.ProductMapping = new JCarouselProductMappingModel
            {
                JCarouselId = carousel.Id
            };
            //stores
            await this.PrepareStoresMappingModelAsync(model.StoreMappingModel, carousel, false);
            model.IsTrialVersion = false;

            return this.View(Views.Edit, model);
        }

        [HttpPost]
        [ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<IActionResult> Edit(JCarouselSettingsModel model, bool continueEditing)
        {
            // Unlike the GET action, which returns NotFound, an unknown id here throws.
            var carousel = await this._jCarouselService.GetCarouselByIdAsync(model.Id);

            if (carousel is null)
            {
                throw new ArgumentException("No carousel found with the specified id");
            }

            if (this.ModelState.IsValid)
            {
                //stores
                carousel = model.ToEntity(carousel);
                await this.SaveStoreMappingsAsync(carousel, model.StoreMappingModel);
                await this._jCarouselService.UpdateCarouselAsync(carousel);

                //locales
                await this.UpdateLocalesAsync(carousel, model);

                base.SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.JCarousel.Admin.Edited"));

                if (continueEditing)
                {
                    this.SaveSelectedTabName("", true);
                    // model.Id was used to load the carousel, so it equals carousel.Id.
                    return this.RedirectToAction(Views.Edit, new { id = model.Id });
                }

                return this.RedirectToAction(Views.List);
            }

            // If we got this far, something failed, redisplay form
            await this.PrepareStoresMappingModelAsync(model.StoreMappingModel, carousel, false);
            model.AvailableDataSourceTypes = await this.GetAvailableDataSourceTypesAsync();

            return this.View(Views.Edit, model);
        }

        #endregion

        #region List

        /// <summary>
        /// The GET returns every carousel to the view; the grid then pages the data through the
        /// POST overload.
        /// </summary>
        public async Task<ActionResult> List()
        {
            var carouselModels = await this.PrepareListModelAsync();

            return this.View(Views.List, carouselModels);
        }

        [HttpPost]
        public async Task<ActionResult> List(JCarouselSettingsSearchModel searchModel)
        {
            var carouselModels = await this.PrepareListModelAsync();

            // The grid's page number is 1-based while PagedList takes a 0-based index. For
            // example, Page 2 with PageSize 15 gives index 1, which holds items 16 to 30. All
            // carousels are loaded first and paged in memory.
            var pagedList = new PagedList<JCarouselSettingsModel>(carouselModels, searchModel.Page - 1, searchModel.PageSize);

            // Wraps the page and the search model into the JSON structure the admin grid expects.
            var gridModel = ModelExtensions.PrepareToGrid(new JCarouselSettingsListModel(), searchModel, pagedList, () => { return pagedList; });

            return this.Json(gridModel);
        }
        #endregion

        #region Delete

        /// <summary>
        /// The grid uses this AJAX variant, which returns empty JSON; Delete below does the same
        /// deletion for a form post and redirects to the list.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> DeleteCarousel(int id)
        {
            var carousel = await this._jCarouselService.GetCarouselByIdAsync(id);

            await this._jCarouselService.DeleteCarouselAsync(carousel);

            return this.EmptyJson;
        }

        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            var carousel = await this._jCarouselService.GetCarouselByIdAsync(id);

            await this._jCarouselService.DeleteCarouselAsync(carousel);

            return this.RedirectToAction(Views.List);
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Builds one model per carousel and replaces its DataSourceType key with the localized
        /// label, so the list shows display text rather than the stored key.
        /// </summary>
        private async Task<List<JCarouselSettingsModel>> PrepareListModelAsync()
        {
            var carousels = await this._jCarouselService.GetAllCarouselsAsync();

            var carouselModels = new List<JCarouselSettingsModel>();
            foreach (var carousel in carousels)
            {
                var carouselModel = carousel.ToModel();

                carouselModel.DataSourceType = await JCarouselDataSourceTypes.GetLocalizedAsync(carouselModel.DataSourceType, this._localizationService);

                carouselModels.Add(carouselModel);
            }

            return carouselModels;
        }

        /// <summary>
        /// Saves the posted Title for each locale entry, one call per language in the model, keyed
        /// to the given carousel.
        /// </summary>
        [NonAction]
        private async Task UpdateLocalesAsync(Carousel jCarousel, JCarouselSettingsModel model)
        {
            foreach (var localized in model.Locales)
            {
                await this._localizedEntityService
                    .SaveLocalizedValueAsync(jCarousel, x => x.Title, localized.Title, localized.LanguageId);
            }
        }

        /// <summary>
        /// The list holds 20 fixed data source keys, in this display order.
        /// </summary>
        private async Task<IList<SelectListItem>> GetAvailableDataSourceTypesAsync()
        {
            var dataSourses = new List<string>
            {
                "None",
                "HomePageFeaturedProducts",
                "BestSellersProducts",
                "BestSellersProductsByQuantity",
                "RecentlyAddedProducts",
                "MarkedAsNewProducts",
                "RecentlyViewedProducts",
                "RelatedProducts",
                "AlsoPurchasedProducts",
                "ProductsFromTheSameCategory",
                "ProductsFromTheSameManufacturer",
                "CategoryFeaturedProducts",
                "ManufacturerFeaturedProducts",
                "CrossSellProducts",
                "Manufacturers",
                "Vendors",
                "ProductsFromTheSameVendor",
                "HomePageCategories",
                "SubCategories",
                "SiblingCategories"
            };

            // Each Value keeps the raw key that is posted back, while Text is its localized label.
            // SelectAwait awaits each lookup in turn, so the order of the keys is kept.
            return await dataSourses
                .SelectAwait(async dataSource => new SelectListItem
                {
                    Text = await JCarouselDataSourceTypes.GetLocalizedAsync(dataSource, this._localizationService),
                    Value = dataSource
                })
                .ToListAsync();
        }

        /// <summary>
        /// The install helper is resolved through the engine's service locator rather than the
        /// constructor. It is asked for the widget zones registered under the plugin's system name.
        /// </summary>
        private async Task<IEnumerable<string>> GetSupportedWidgetZonesAsync()
        {
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();

            return await installHelper.GetSupportedWidgetZonesAsync("ObneRia.Nop.Plugins.JCarousel");
        }
        #endregion

        #endregion
    }
}
