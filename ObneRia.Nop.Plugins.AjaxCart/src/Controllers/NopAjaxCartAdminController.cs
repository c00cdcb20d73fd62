/*
 * Shows and stores the Ajax cart settings. The GET action loads the current settings through the
 * configuration provider, maps them to the form model with ToModel and renders the settings view.
 * The POST action maps the posted model back with ToEntity, saves it, and renders the same view
 * with the posted model.
 */
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Core.Configuration;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Plugins.AjaxCart.ModelMapping;
using ObneRia.Nop.Plugins.AjaxCart.Models;
using ObneRia.Nop.Plugins.AjaxCart.MVC;

namespace ObneRia.Nop.Plugins.AjaxCart.Controllers
{
    /// <summary>
    /// The settings page of the admin menu's entry "Ajax Cart Settings".
    /// </summary>
    [AdminAuthorize]
    public class NopAjaxCartAdminController : BaseNopController
    {
        private readonly IConfigurationProvider<NopAjaxCartSettings> nopAjaxCartSettingsProvider;

        public NopAjaxCartAdminController(IConfigurationProvider<NopAjaxCartSettings> nopAjaxCartSettingsProvider)
        {
            this.nopAjaxCartSettingsProvider = nopAjaxCartSettingsProvider;
        }

        public ActionResult Settings()
        {
            return this.View(ViewNames.NopAjaxCartAdmin_Settings, this.nopAjaxCartSettingsProvider.Settings.ToModel());
        }

        [HttpPost]
        public ActionResult Settings(NopAjaxCartSettingsModel model)
        {
            // The posted values are saved as bound; no ModelState check comes first.
            this.nopAjaxCartSettingsProvider.SaveSettings(model.ToEntity());

            // The posted model, not a fresh read from the provider, is shown again after saving.
            return this.View(ViewNames.NopAjaxCartAdmin_Settings, model);
        }
    }
}
