/*
 * Lets an administrator view and save the Electronics theme settings. The GET action checks the
 * manage-settings permission, turns the two injected settings objects into view models and renders
 * the "Settings" view. The POST action repeats the check, maps the posted models back over the
 * current settings objects, saves each one through the setting service, shows a localized success
 * notice and redirects to the GET action. The two settings fields are shared by both actions, and
 * the POST replaces them with the mapped results.
 */
namespace ObneRia.Theme.Electronics.Controllers
{
    using System.Web.Mvc;
    using global::Nop.Admin.Controllers;
    using global::Nop.Core;
    using global::Nop.Core.Caching;
    using global::Nop.Services.Configuration;
    using global::Nop.Services.Localization;
    using global::Nop.Services.Security;
    using global::Nop.Web.Framework.Controllers;
    using ObneRia.Nop.Framework.Mappings;
    using ObneRia.Nop.Framework.Model;
    using ObneRia.Theme.Electronics.Domain;
    using ObneRia.Theme.Electronics.Mappings;
    using ObneRia.Theme.Electronics.Models.Admin;

    public class ElectronicsThemeAdminController : BaseNopController
    {
        #region Private members

        private readonly IPermissionService permissionService;
        private readonly ISettingService settingService;
        private readonly ILocalizationService localizationService;
        /// <summary>
        /// Not readonly because the POST action reassigns both settings fields with the mapped
        /// results.
        /// </summary>
        private ElectronicsThemeSettings electronicsThemeSettings;
        private ElectronicsThemePluginsIntegrationSettings electronicsThemePluginsIntegrationSettings;

        #endregion

        #region Constructors

        public ElectronicsThemeAdminController(IPermissionService permissionService,
                                               ISettingService settingService,
                                               ILocalizationService localizationService,
                                               ElectronicsThemeSettings electronicsThemeSettings,
                                               ElectronicsThemePluginsIntegrationSettings electronicsThemePluginsIntegrationSettings)
        {
            this.permissionService = permissionService;
            this.settingService = settingService;
            this.localizationService = localizationService;
            this.electronicsThemeSettings = electronicsThemeSettings;
            this.electronicsThemePluginsIntegrationSettings = electronicsThemePluginsIntegrationSettings;
        }

        #endregion

        #region Actions

        public ActionResult Settings()
        {
            // The permission check comes first, so a user without it gets the access-denied view
            // before any settings are read.
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return AccessDeniedView();
            }

            var model = new SettingsModel();

            model.ThemeSettings = this.electronicsThemeSettings.ToModel();
            // Both parts go into one SettingsModel, so a single form edits them together.
            model.PluginsIntegrationSettings = this.electronicsThemePluginsIntegrationSettings.ToModel();
            
            return this.View("Settings", model);
        }

        [HttpPost]
        public ActionResult Settings(SettingsModel model)
        {
            // The check is repeated here because the form post is a separate request that can be
            // sent without the GET page.
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return AccessDeniedView();
            }

            // Save electronics theme settings
            this.electronicsThemeSettings = model.ThemeSettings.ToEntity(this.electronicsThemeSettings);
            // The mapping is written onto the existing settings instance before saving, so
            // properties the model does not map keep their current values.
            this.settingService.SaveSetting(this.electronicsThemeSettings);

            // Save Electronics theme integration with plugins settings
            this.electronicsThemePluginsIntegrationSettings = model.PluginsIntegrationSettings.ToEntity(this.electronicsThemePluginsIntegrationSettings) as ElectronicsThemePluginsIntegrationSettings;
            this.settingService.SaveSetting(this.electronicsThemePluginsIntegrationSettings);

            // The message text comes from the localization resources rather than a fixed string.
            this.SuccessNotification(this.localizationService.GetResource("Admin.Configuration.Updated"));
            
            // Redirecting after the save reloads the GET view, so refreshing the page does not
            // post the form again.
            return RedirectToAction("Settings");
        }

        #endregion
    }
}
