/*
 * Handles the admin pages for tabs and for the plugin's tab settings. Tab data goes from the
 * posted TabModel through ToEntity into ITabService, and back through ToModel for the views.
 * Create and Edit HTML-decode the descriptions, save the entity, then store each language's
 * DisplayName and Description through UpdateLocales. After that they log the activity and
 * redirect. Create, Edit, Delete and Setting first check the ManageSettings permission and return
 * the access-denied view if it fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Framework.AutomaticIntegration;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Plugins.NopQuickTabs.ModelMapping;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;
using ObneRia.Nop.Plugins.NopQuickTabs.Services;
using Telerik.Web.Mvc;


namespace ObneRia.Nop.Plugins.NopQuickTabs.Controllers
{
	public class TabAdminController : BaseNopController
	{
		#region Fields

		private readonly ITabService _tabService;
		/// <summary>
		/// Not readonly because the Setting post action replaces it with the mapped result before
		/// saving.
		/// </summary>
		private TabSettings _tabSettings;
		private readonly ILanguageService _languageService;
		private readonly ILocalizedEntityService _localizedEntityService;
		private readonly ILocalizationService _localizationService;
		private readonly ICustomerActivityService _customerActivityService;
		private readonly ISettingService _settingService;
		private readonly IPermissionService _permissionService;

		#endregion

		#region Constructors
		public TabAdminController(ITabService tabService, TabSettings tabSettings,
			ILanguageService languageService, ILocalizedEntityService localizedEntityService,
			ILocalizationService localizationService, ICustomerActivityService customerActivityService,
			ISettingService settingService, IPermissionService permissionService)
		{
			this._tabService = tabService;
			this._tabSettings = tabSettings;
			this._languageService = languageService;
			this._localizedEntityService = localizedEntityService;
			this._localizationService = localizationService;
			this._customerActivityService = customerActivityService;
			this._settingService = settingService;
			this._permissionService = permissionService;
		}

		#endregion

		#region Tab

		/// <summary>
		/// Marked NonAction so MVC does not route requests to it. It writes one DisplayName and one
		/// Description value per posted locale, keyed by that locale's LanguageId. Create and Edit
		/// call it only after the tab has been inserted or updated.
		/// </summary>
		[NonAction]
		public void UpdateLocales(Tab productTab, TabModel model)
		{
			foreach (var local in model.Locales)
			{
				_localizedEntityService.SaveLocalizedValue(productTab,
					entity => entity.DisplayName,
					local.DisplayName,
					local.LanguageId);

				_localizedEntityService.SaveLocalizedValue(productTab,
					entity => entity.Description,
					local.Description,
					local.LanguageId);
			}
		}

		public ActionResult List()
		{
			var tabs = _tabService.GetAllTabs();
			// Loads every tab without paging, so Total is always the full count. Data is a
			// deferred LINQ projection that runs ToModel as the view enumerates it.
			var tabsListModel = new GridModel<TabModel>
			{
				Data = from tab in tabs
					   select tab.ToModel(),
				Total = tabs.Count
			};

			return View(Names.ViewAdminTabsList, tabsListModel);
		}

		/// <summary>
		/// The Telerik grid posts here with custom binding. The GridCommand is not read, so every
		/// call returns the same full, unsorted list as JSON.
		/// </summary>
		[HttpPost]
		[GridAction(EnableCustomBinding = true)]
		public ActionResult List(GridCommand command)
		{
			var tabs = _tabService.GetAllTabs();
			var tabsListModel = new GridModel<TabModel>
			{
				Data = from tab in tabs
					   select tab.ToModel(),
				Total = tabs.Count
			};
			return new JsonResult {Data = tabsListModel};
		}

		public ActionResult Create()
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			var model = new TabModel();
			
			// Adds one empty locale entry per language, so the create form shows localized fields
			// for each language.
			AddLocales(_languageService, model.Locales);

			return View(Names.ViewAdminTabsCreate, model);
		}

		/// <summary>
		/// FormValueExists sets continueEditing to true when the "save-continue" button submitted
		/// the form.
		/// </summary>
		[HttpPost, FormValueExists("save", "save-continue", "continueEditing")]
		public ActionResult Create(TabModel model, bool continueEditing)
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			// The main description and every locale description are HTML-decoded before
			// validation. The saved entity therefore holds decoded markup, and so does the model
			// redisplayed on failure.
			model.Description = HttpUtility.HtmlDecode(model.Description);
			foreach (var local in model.Locales)
			{
				local.Description = HttpUtility.HtmlDecode(local.Description);
			}

			if (ModelState.IsValid)
			{
				var productTab = model.ToEntity();
				this._tabService.InsertTab(productTab);

				UpdateLocales(productTab, model);

				this._customerActivityService.InsertActivity(
					"AddNewTab",
					this._localizationService.GetResource("ActivityLog.AddNewTab"), productTab.SystemName);

				SuccessNotification(this._localizationService.GetResource("Plugins.NopQuickTabs.Tabs.AddingSuccess"));

				// Save-and-continue goes to Edit for the Id the new tab just received; a plain
				// save returns to List.
				return continueEditing ? RedirectToAction("Edit", new { id = productTab.Id }) : RedirectToAction("List", new
				{
				});
			}

			// The model is invalid, so the form is shown again with the posted, already decoded
			// values.
			return View(Names.ViewAdminTabsCreate, model);
		}

		[HttpPost, FormValueExists("save", "save-continue", "continueEditing")]
		public ActionResult Edit(TabModel model, bool continueEditing)
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			// An unknown id throws instead of returning a view, unlike Delete, which just
			// redirects.
			var productTab = this._tabService.GetTabById(model.Id);
			if (productTab == null)
				throw new ArgumentException("No tab found with the specified id");

			model.Description = HttpUtility.HtmlDecode(model.Description);
			foreach (var local in model.Locales)
			{
				local.Description = HttpUtility.HtmlDecode(local.Description);
			}

			if (ModelState.IsValid)
			{
				// Copies the posted values onto the loaded entity rather than building a new one,
				// so UpdateTab receives the existing record.
				productTab = model.ToEntity(productTab);
				this._tabService.UpdateTab(productTab);

				UpdateLocales(productTab, model);


				this._customerActivityService.InsertActivity(
					"EditTab",
					this._localizationService.GetResource("ActivityLog.EditTab"), productTab.SystemName);

				SuccessNotification(this._localizationService.GetResource("Plugins.NopQuickTabs.Tabs.UpdatedSuccess"));

				return continueEditing ? RedirectToAction("Edit", new { id = productTab.Id }) : RedirectToAction("List", new
				{
				});
			}

			return View(Names.ViewAdminTabsEdit, model);
		}

		public ActionResult Edit(int id)
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			var tab = this._tabService.GetTabById(id);

			if (tab == null)
				throw new ArgumentException("No tab found with the specified id", "id");

			var model = tab.ToModel();

			// Fills each language's locale with its stored values. The false arguments make a
			// language with no stored value show empty instead of falling back to the default
			// text.
			this.AddLocales(_languageService, model.Locales, (locale, languageId) =>
			{
				locale.DisplayName = tab.GetLocalized(x => x.DisplayName, languageId, false, false);
				locale.Description = tab.GetLocalized(x => x.Description, languageId, false, false);
			});

			return View(Names.ViewAdminTabsEdit, model);
		}

		[HttpPost]
		public ActionResult Delete(int id)
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			var tab = this._tabService.GetTabById(id);
			// A missing tab redirects to List without deleting, logging or showing a notification.
			if (tab == null)
				return RedirectToAction("List");

			this._tabService.DeleteTab(tab);

			// The log entry uses SystemName from the in-memory object, which is still available
			// after the delete.
			this._customerActivityService.InsertActivity(
				"DeleteTab",
				this._localizationService.GetResource("ActivityLog.DeleteTab"), tab.SystemName);

			SuccessNotification(this._localizationService.GetResource("Plugins.NopQuickTabs.Tabs.DeletingSuccess"));

			return RedirectToAction("List", new
			{
			});
		}

		#endregion
		#region Setting
		public ActionResult Setting()
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			var model = this._tabSettings.ToModel();

			return View(Names.ViewAdminTabsSetting, model);
		}

		[HttpPost]
		public ActionResult Setting(TabSettingsModel model)
		{
			if (!this._permissionService.Authorize(StandardPermissionProvider.ManageSettings))
				return AccessDeniedView();

			// Maps the posted values onto the existing settings object. The integration status is
			// updated before SaveSetting persists the settings.
			_tabSettings = model.ToEntity(_tabSettings);
			AutomaticIntegrationHelper.SetIntegrationStatus(_tabSettings.EnableAutomaticIntegration, Names.AutomaticIntegrationInfo);
			this._settingService.SaveSetting(_tabSettings);

			//activity log
			this._customerActivityService.InsertActivity("EditTabSettings",
				 this._localizationService.GetResource("ActivityLog.EditTabSettings"));

			SuccessNotification(this._localizationService.GetResource("Plugins.NopQuickTabs.Tabs.Saved"));

			// Redirects to the GET Setting action so a browser refresh does not post the form
			// again.
			return RedirectToAction("Setting");
		}
		#endregion
	}
}
