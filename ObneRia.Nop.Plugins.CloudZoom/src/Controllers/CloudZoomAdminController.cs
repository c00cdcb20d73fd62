/*
 * Serves the admin page for the zoom plugin's settings. The GET action maps the stored
 * CloudZoomSettings to an editable model and renders it. The POST action copies the posted model
 * back onto that same settings object, updates the automatic-integration status, saves the
 * settings, logs the change and redirects back to the GET action. Both actions first require the
 * ManageSettings permission.
 */
using System.Web.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Framework.AutomaticIntegration;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using ObneRia.Nop.Plugins.CloudZoom.Models;
using ObneRia.Nop.Plugins.CloudZoom.ModelMapping;

namespace ObneRia.Nop.Plugins.CloudZoom.Controllers
{
    [AdminAuthorize]
	public class CloudZoomAdminController : Nop.Admin.Controllers.BaseNopController
    {
        /// <summary>
        /// Not readonly because the POST action replaces it with the result of mapping the posted
        /// model onto it.
        /// </summary>
        private CloudZoomSettings cloudZoomSettings;

	    private readonly IPermissionService permissionService;
	    private readonly ISettingService settingService;
	    private readonly ICustomerActivityService customerActivityService;
	    private readonly ILocalizationService localizationService;

	    public CloudZoomAdminController(CloudZoomSettings cloudZoomSettings,
            IPermissionService permissionService, 
	        ISettingService settingService,
	        ICustomerActivityService customerActivityService,
            ILocalizationService localizationService
            )
        {
            this.permissionService = permissionService;
            this.cloudZoomSettings = cloudZoomSettings;
	        this.settingService = settingService;
	        this.customerActivityService = customerActivityService;
	        this.localizationService = localizationService;
        }

        public ActionResult Setting()
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return AccessDeniedView();
            }

            var model = this.cloudZoomSettings.ToModel();

            // Settings with no zoom position get this label, so the dropdown has a preselected
            // value; the stored settings are not changed here.
            if (model.ZoomPosition == null)
            {
                model.ZoomPosition = "Follow mouse";
            }

            return View("~/Plugins/ObneRia.Nop.Plugins.CloudZoom/Views/CloudZoomSettingsView.cshtml", model);
        }

        [HttpPost]
        public ActionResult Setting(CloudZoomSettingsModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageSettings))
            {
                return AccessDeniedView();
            }

            // Maps the posted values onto the existing instance rather than onto a new object, and
            // the returned object is what gets saved below.
            cloudZoomSettings = model.ToEntity(cloudZoomSettings);

            // Called before saving and with the newly posted flag, so the integration status
            // follows the value about to be stored.
            AutomaticIntegrationHelper.SetIntegrationStatus(cloudZoomSettings.EnableAutomaticIntegration, ResourceLocker.CloudZoomPictureDetailsViewLocker);

            this.settingService.SaveSetting(cloudZoomSettings);

            customerActivityService.InsertActivity("CloudZoomSettings.EditSettings", this.localizationService.GetResource("ActivityLog.EditCloudZoomSetting"), new object[0]);

            SuccessNotification(this.localizationService.GetResource("Admin.Plugins.Saved"), true);

            // Redirecting after the post means a browser refresh reloads the GET page instead of
            // resubmitting the form.
            return RedirectToAction("Setting");
        }
    }
}
