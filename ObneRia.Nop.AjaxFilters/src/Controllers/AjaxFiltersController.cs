/*
 * Serves the admin settings form. The GET action maps the stored settings to a model. The POST
 * action maps the posted model back onto the same settings object, saves it and shows a
 * confirmation. Both finish in SettingsView, which fills the zone dropdown and renders the admin
 * settings view. The zone is held twice on the model: WidgetZone is what is mapped to and from the
 * settings, and Widget.WidgetZone is what the form's dropdown edits, so each action copies one
 * into the other.
 */
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.ModelMapping;
using ObneRia.Nop.AjaxFilters.Models;
using ObneRia.Nop.AjaxFilters.MVC;
using ObneRia.Nop.Framework;

namespace ObneRia.Nop.AjaxFilters.Controllers
{
    /// <summary>
    /// The settings page of the admin menu item: the filters shown, the widget's zone (one of the
    /// plugin's supported zones), the page elements the filters refresh.
    /// </summary>
    public class AjaxFiltersController : BaseNopController
    {
        private readonly ISettingService settingService;
        private readonly ILocalizationService localizationService;
        private readonly IInstallHelper installHelper;
        /// <summary>
        /// Not readonly, because the POST action replaces it with the mapped result before saving.
        /// </summary>
        private NopAjaxFiltersSettings nopAjaxFiltersSettings;

        public AjaxFiltersController(ISettingService settingService, ILocalizationService localizationService,
            IInstallHelper installHelper, NopAjaxFiltersSettings nopAjaxFiltersSettings)
        {
            this.settingService = settingService;
            this.localizationService = localizationService;
            this.installHelper = installHelper;
            this.nopAjaxFiltersSettings = nopAjaxFiltersSettings;
        }

        public ActionResult FilterSettings()
        {
            var model = this.nopAjaxFiltersSettings.ToModel();
            model.Widget.WidgetZone = model.WidgetZone;
            return this.SettingsView(model);
        }

        [HttpPost]
        public ActionResult FilterSettings(NopAjaxFiltersSettingsModel model)
        {
            model.WidgetZone = model.Widget.WidgetZone;
            this.nopAjaxFiltersSettings = model.ToEntity(this.nopAjaxFiltersSettings);
            this.settingService.SaveSetting(this.nopAjaxFiltersSettings);
            this.SuccessNotification(this.localizationService.GetResource("Admin.Configuration.Updated"), false);
            return this.SettingsView(model);
        }

        private ActionResult SettingsView(NopAjaxFiltersSettingsModel model)
        {
            // The zone list is rebuilt on every request because a posted form returns only the
            // chosen value, not the options.
            model.Widget.SupportedWidgetZones = new SelectList(this.installHelper.GetSupportedWidgetZones(PluginNames.PluginFolderName), model.Widget.WidgetZone);
            return this.View(RouteNames.ViewAdminAjaxFiltersSettings, model);
        }
    }
}
