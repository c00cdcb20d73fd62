/*
 * Serves the admin settings page for the header menu and saves its changes. The GET action maps
 * the stored settings into a form model and sets Enabled from whether the plugin's system name is
 * in the active widget list. The POST action writes the form back into the settings, adds or
 * removes that name from the widget list, saves both, and clears the menu cache so the storefront
 * picks up the new options. Both actions render the same view, either on its own or inside the
 * Widgets layout.
 */
using Nop.Admin.Controllers;
using Nop.Services.Configuration;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Framework.ActionAttributes;
using System;
using System.Reflection.Emit;
using System.Runtime;
using System.Collections.Generic;
using Nop.Services.Localization;
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Caching;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Domain;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.ModelMapping;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Framework;
namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Controllers
{
    [AdminAuthorize]
    public class CategoriesHeaderMenuAdminController : BaseNopController
    {
        private readonly ILocalizationService localizationService;
        private readonly ISettingService settingService;
        /// <summary>
        /// This field is not readonly because the POST action replaces it with the mapped result
        /// before saving.
        /// </summary>
        private CategoriesHeaderMenuSettings categoriesHeaderMenuSettings;
        private readonly ICacheManager cacheManager;
        private readonly WidgetSettings widgetSettings;

        public CategoriesHeaderMenuAdminController(ISettingService settingService, ILocalizationService localizationService,
           CategoriesHeaderMenuSettings categoriesHeaderMenuSettings, WidgetSettings widgetSettings)
        {
            // This is the same named cache as the storefront controller and the event consumer
            // use, so clearing it here invalidates their menu entries.
            this.cacheManager = EngineContext.Current.ContainerManager.Resolve<ICacheManager>("ObneRia_cache_static");
            this.settingService = settingService;
            this.localizationService = localizationService;
            this.categoriesHeaderMenuSettings = categoriesHeaderMenuSettings;
            this.widgetSettings = widgetSettings;
        }

        [SetReturnPartialViewParameterIfCalledFromWidgetsPageAttribute]
        public ActionResult Settings(bool returnPartialView)
        {
            CategoriesHeaderMenuSettingsModel settingModel = this.categoriesHeaderMenuSettings.ToModel();

            // Enabled is not stored in the plugin settings and is read from the global widget list
            // on each request.
            if (this.widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.CategoriesHeaderMenu"))
            {
                settingModel.Enabled = true;
            }
            else
            {
                settingModel.Enabled = false;
            }

            if (returnPartialView)
            {
                return this.View("_ObneRia.CategoriesHeaderMenu.Settings", settingModel);
            }
            else
            {
                return this.View("_ObneRia.CategoriesHeaderMenu.Settings", "Widgets", settingModel);
            }
        }

        [HttpPost]
        [SetReturnPartialViewParameterIfCalledFromWidgetsPageAttribute]
        public ActionResult Settings(CategoriesHeaderMenuSettingsModel model, bool returnPartialView)
        {
            // The posted values are mapped onto the existing injected settings object rather than
            // onto a new one.
            this.categoriesHeaderMenuSettings = model.ToEntity(this.categoriesHeaderMenuSettings);

            // The widget settings are saved only when the Enabled flag disagrees with the list, so
            // resubmitting an unchanged state writes nothing to them.
            if (model.Enabled && !this.widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.CategoriesHeaderMenu"))
            {
                this.widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.CategoriesHeaderMenu");
                this.settingService.SaveSetting(this.widgetSettings);
            }
            else if (!model.Enabled && this.widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.CategoriesHeaderMenu"))
            {
                this.widgetSettings.ActiveWidgetSystemNames.Remove("ObneRia.Nop.Plugins.CategoriesHeaderMenu");
                this.settingService.SaveSetting(this.widgetSettings);
            }

            this.settingService.SaveSetting(this.categoriesHeaderMenuSettings);

            // Without this step, menus cached under the old manufacturer or top-level filter
            // options would keep being served.
            this.cacheManager.RemoveByPattern("CategoriesHeaderMenuModelDisplayProvider");

            SuccessNotification(this.localizationService.GetResource("ObneRia.CategoriesHeaderMenu.Admin.Settings.SettingsSaved"), true);
            // The view gets the posted model rather than a reload, so the form shows exactly what
            // was submitted.
            if (returnPartialView)
            {
                return this.View("_ObneRia.CategoriesHeaderMenu.Settings", model);
            }
            else
            {
                return this.View("_ObneRia.CategoriesHeaderMenu.Settings", "Widgets", model);
            }
        }
    }
}
