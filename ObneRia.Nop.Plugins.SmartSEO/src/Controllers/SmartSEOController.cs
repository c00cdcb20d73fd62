/*
 * Serves the plugin's admin configuration page, which edits one SEO template with per-language
 * text alongside the plugin's on/off settings. The GET action loads the first global active
 * template, or an empty model if none exists, fills one locale row per language, combines it with
 * the current settings and renders the view. The POST action either updates the template whose Id
 * was posted or inserts a new one marked global and active. It then writes the twelve localized
 * fields for each posted language, saves the settings, logs the activity and re-renders the same
 * view. Locales are saved only after the insert or update, so they are written against the stored
 * template.
 */
using System;
using System.Linq.Expressions;
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.ModelMapping;
using ObneRia.Nop.Plugins.SmartSEO.Models;
using ObneRia.Nop.Plugins.SmartSEO.Services;
using Nop.Web.Framework.Controllers;

namespace ObneRia.Nop.Plugins.SmartSEO.Controllers
{
    [AdminAuthorize]
    public class SmartSEOController : BaseNopController
    {
        private readonly ISettingService _settingService;
        private readonly ILanguageService _languageService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ICustomerActivityService _customerActivityService;
        private readonly ISEOTemplateService _seoTemplateService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Injected settings instance, read only by the GET action; the POST action saves a fresh
        /// object built from the form instead of changing this one.
        /// </summary>
        private readonly SmartSEOSettings _smartSEOSettings;

        public SmartSEOController(ISettingService settingService,
                                  ILanguageService languageService,
                                  ILocalizedEntityService localizedEntityService,
                                  ICustomerActivityService customerActivityService,
                                  ISEOTemplateService seoTemplateService,
                                  ILocalizationService localizationService,
                                  SmartSEOSettings smartSEOSettings)
        {
            this._settingService = settingService;
            this._languageService = languageService;
            this._localizedEntityService = localizedEntityService;
            this._customerActivityService = customerActivityService;
            this._seoTemplateService = seoTemplateService;
            this._localizationService = localizationService;
            this._smartSEOSettings = smartSEOSettings;
        }

        public ActionResult Configure()
        {
            // Only this one template is edited; when it is null the form starts empty and the POST
            // action inserts a new template.
            var seoTemplate = this._seoTemplateService.GetFirstGlobalActiveSEOTemplate();

            // Stays null when no template exists, so locale rows are added without any stored
            // values filled in.
            Action<SEOTemplateLocalizedModel, int> templateLocalizedModel = null;

            SEOTemplateModel seoTemplateModel;
            if (seoTemplate != null)
            {
                seoTemplateModel = seoTemplate.ToModel();
                //Localization
                templateLocalizedModel = (locale, languageId) =>
                    {
                        locale.CategoryTitleSEOTemplate = seoTemplate
                            .GetLocalized(x => x.CategoryTitleSEOTemplate, languageId, false, false);
                        locale.CategoryDescriptionSEOTemplate = seoTemplate
                            .GetLocalized(x => x.CategoryDescriptionSEOTemplate, languageId, false, false);
                        locale.CategoryKeywordsSEOTemplate = seoTemplate
                            .GetLocalized(x => x.CategoryKeywordsSEOTemplate, languageId, false, false);
                        locale.CategoryKeywordsSEOTemplateRegex = seoTemplate
                            .GetLocalized(x => x.CategoryKeywordsSEOTemplateRegex, languageId, false, false);
                        locale.ProductTitleSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ProductTitleSEOTemplate, languageId, false, false);
                        locale.ProductDescriptionSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ProductDescriptionSEOTemplate, languageId, false, false);
                        locale.ProductKeywordsSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ProductKeywordsSEOTemplate, languageId, false, false);
                        locale.ProductKeywrodsSEOTemplateRegex = seoTemplate
                            .GetLocalized(x => x.ProductKeywrodsSEOTemplateRegex, languageId, false, false);
                        locale.ManufacturerTitleSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ManufacturerTitleSEOTemplate, languageId, false, false);
                        locale.ManufacturerDescriptionSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ManufacturerDescriptionSEOTemplate, languageId, false, false);
                        locale.ManufacturerKeywordsSEOTemplate = seoTemplate
                            .GetLocalized(x => x.ManufacturerKeywordsSEOTemplate, languageId, false, false);
                        locale.ManufacturerKeywordsSEOTemplateRegex = seoTemplate
                            .GetLocalized(x => x.ManufacturerKeywordsSEOTemplateRegex, languageId, false, false);
                    };
            }
            else
            {
                seoTemplateModel = new SEOTemplateModel();
            }

            // Rows are added only when none exist, so locales already present on the model are not
            // duplicated.
            if (seoTemplateModel.Locales.Count == 0)
            {
                this.AddLocales(this._languageService, seoTemplateModel.Locales, templateLocalizedModel);
            }

            // Uses the AutoMapper map from SmartSEOSettings to SmartSEOSettingsModel, which must
            // be created at startup by DependancyRegister.
            var smartSEOSettingsModel = this._smartSEOSettings.ToModel();

            var smartSEOModel = new SmartSEOModel()
                       {
                           SEOTemplateModel = seoTemplateModel,
                           SmartSEOSettingsModel = smartSEOSettingsModel
                       };

            // Both actions render this same view by its full virtual path.
            return View("~/Plugins/ObneRia.Nop.Plugins.SmartSEO/Views/SmartSEO.cshtml", smartSEOModel);
        }

        [HttpPost]
        public ActionResult Configure(SmartSEOModel smartSEOModel)
        {
            // An invalid post redirects to the GET action, so the posted input is dropped and the
            // form is reloaded from stored data.
            if (!ModelState.IsValid)
            {
                return RedirectToAction("Configure");
            }

            SEOTemplate seoTemplate;
            // A positive Id means the form was built from an existing template; 0 means none
            // existed when the page was loaded.
            if (smartSEOModel.SEOTemplateModel.Id > 0)
            {
                seoTemplate = this._seoTemplateService.GetSEOTemplateById(smartSEOModel.SEOTemplateModel.Id);

                if (seoTemplate == null)
                {
                    // A posted Id with no matching row throws instead of silently inserting a
                    // second template.
                    throw new ArgumentException(string.Format("Entity with 'Id'={0} was not found", smartSEOModel.SEOTemplateModel.Id));
                }

                // Copies the posted values onto the loaded entity, so the update applies to that
                // stored row.
                seoTemplate = smartSEOModel.SEOTemplateModel.ToEntity(seoTemplate);

                this._seoTemplateService.UpdateSEOTemplate(seoTemplate);
            }
            else
            {
                seoTemplate = smartSEOModel.SEOTemplateModel.ToEntity();

                // Flagging new templates as global and active lets the next GET find them. For
                // example, on a first save Id is 0, a template is inserted with both flags true,
                // and GetFirstGlobalActiveSEOTemplate then returns it.
                seoTemplate.Global = true;
                seoTemplate.Active = true;

                this._seoTemplateService.InsertSEOTemplate(seoTemplate);
            }

            // Runs after the insert or update so the localized values are attached to the stored
            // template.
            this.UpdateSEOTemplateLocales(seoTemplate, smartSEOModel.SEOTemplateModel);

            // Saves a new SmartSEOSettings object built from the posted settings model.
            this._settingService.SaveSetting(smartSEOModel.SmartSEOSettingsModel.ToEntity());

            this._customerActivityService.InsertActivity("EditSEOSettings", this._localizationService.GetResource("ActivityLog.EditedSEOSettings"));

            SuccessNotification(this._localizationService.GetResource("Admin.Common.DataSuccessfullySaved"));

            // Re-renders with the posted model rather than reloading it from the database.
            return View("~/Plugins/ObneRia.Nop.Plugins.SmartSEO/Views/SmartSEO.cshtml", smartSEOModel);
        }

        /// <summary>
        /// Writes all twelve localized fields for every language row posted; a field saved empty for
        /// a language is passed on to SaveLocalizedValue as is.
        /// </summary>
        private void UpdateSEOTemplateLocales(SEOTemplate seoTemplate, SEOTemplateModel seoTemplateModel)
        {
            // Only the language rows that were posted are written; a language with no row keeps
            // its stored values.
            foreach (var localizedModelLocal in seoTemplateModel.Locales)
            {
                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.CategoryTitleSEOTemplate,
                                                               localizedModelLocal.CategoryTitleSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.CategoryDescriptionSEOTemplate,
                                                               localizedModelLocal.CategoryDescriptionSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.CategoryKeywordsSEOTemplate,
                                                               localizedModelLocal.CategoryKeywordsSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.CategoryKeywordsSEOTemplateRegex,
                                                               localizedModelLocal.CategoryKeywordsSEOTemplateRegex,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.ProductTitleSEOTemplate,
                                                               localizedModelLocal.ProductTitleSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.ProductDescriptionSEOTemplate,
                                                               localizedModelLocal.ProductDescriptionSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.ProductKeywordsSEOTemplate,
                                                               localizedModelLocal.ProductKeywordsSEOTemplate,
                                                               localizedModelLocal.LanguageId);

                this._localizedEntityService.SaveLocalizedValue(seoTemplate,
                                                               x => x.ProductKeywrodsSEOTemplateRegex,
                                                               localizedModelLocal.ProductKeywrodsSEOTemplateRegex,
                                                               localizedModelLocal.LanguageId);

                // The four manufacturer fields follow the same pattern as the category and product
                // fields above.
                this._localizedEntityService.SaveLocalizedValue(seoTemplate, x => x.ManufacturerTitleSEOTemplate, localizedModelLocal.ManufacturerTitleSEOTemplate, localizedModelLocal.LanguageId);
                this._localizedEntityService.SaveLocalizedValue(seoTemplate, x => x.ManufacturerDescriptionSEOTemplate, localizedModelLocal.ManufacturerDescriptionSEOTemplate, localizedModelLocal.LanguageId);
                this._localizedEntityService.SaveLocalizedValue(seoTemplate, x => x.ManufacturerKeywordsSEOTemplate, localizedModelLocal.ManufacturerKeywordsSEOTemplate, localizedModelLocal.LanguageId);
                this._localizedEntityService.SaveLocalizedValue(seoTemplate, x => x.ManufacturerKeywordsSEOTemplateRegex, localizedModelLocal.ManufacturerKeywordsSEOTemplateRegex, localizedModelLocal.LanguageId);
            }
        }
    }
}
