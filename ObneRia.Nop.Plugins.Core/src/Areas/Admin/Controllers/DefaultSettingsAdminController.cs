/*
 * Admin endpoints that compare a plugin's stored settings with the defaults in Settings.xml files
 * and reset them. GetDefaultSettings renders the grid partial, GetDefaultSettingsRead fills it,
 * and ResetSettingsByIds writes the selected defaults back. All three rely on
 * GetDefaultPluginSettingsAsync, which reads the named plugin's file first and then the files of
 * other installed plugins, and keeps only settings whose stored value differs from the default.
 * ResetDefaultSettings reinstalls all defaults through an install helper, and
 * ChangeStoreScopeConfigurationWithSuccessMessage switches the admin store scope and shows a
 * notification.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Plugins;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Stores;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Kendoui;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.Core.Areas.Admin.Models;
using System.Xml.Linq;

namespace ObneRia.Nop.Plugins.Core.Areas.Admin.Controllers
{
    public class DefaultSettingsAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IStoreService _storeService;
        private readonly ILocalizationService _localizationService;
        private readonly IPluginService _pluginService;

        #endregion

        #region Ctor

        public DefaultSettingsAdminController(ISettingService settingService,
            IStoreService storeService,
            ILocalizationService localizationService,
            IPluginService pluginService)
        {
            this._settingService = settingService;
            this._storeService = storeService;
            this._localizationService = localizationService;
            this._pluginService = pluginService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reinstalls the plugin's default settings through the install helper resolved from the
        /// engine context, then redirects. An empty or non-local return URL falls back to the admin
        /// home page, so the redirect target always stays inside the site.
        /// </summary>
        public async Task<ActionResult> ResetDefaultSettings(string pluginFolderName, string returnUrl)
        {
            var installHelper = EngineContext.Current.Resolve<IInstallHelper>();
            await installHelper.InstallDefaultPluginSettingsAsync(pluginFolderName, true);

            if (string.IsNullOrEmpty(returnUrl))
            {
                return RedirectToAction("Index", "Home", new { area = "Admin" });
            }

            if (!Url.IsLocalUrl(returnUrl))
            {
                return RedirectToAction("Index", "Home", new { area = "Admin" });
            }

            return Redirect(returnUrl);
        }

        /// <summary>
        /// Builds the store selector for the grid: one item per store, plus an "all stores" item
        /// with value 0 inserted at index 0, with the item matching storeId preselected. For
        /// example, storeId 0 preselects only that first item.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> GetDefaultSettings(string pluginFolderName, int storeId)
        {
            var stores = (await this._storeService.GetAllStoresAsync()).Select(s => s.ToModel<StoreModel>()).ToList();
            var availableStores = stores
                .Select(store => new SelectListItem
                {
                    Text = store.Name,
                    Value = store.Id.ToString(),
                    Selected = store.Id == storeId
                })
                .ToList();
            availableStores.Insert(0, new SelectListItem
            {
                Text = await this._localizationService.GetResourceAsync("Admin.Configuration.Settings.StoreScope.AllStores"),
                Value = "0",
                Selected = storeId == 0
            });

            var model = new DefaultSettingsGridModel
            {
                PluginFolderName = pluginFolderName,
                AvailableStores = availableStores
            };

            return PartialView("_DefaultSettingsGrid", model);
        }

        /// <summary>
        /// A blank folder name yields an empty result; otherwise the method returns the list of
        /// differing settings. The whole list is returned and Total is its length, so the command's
        /// paging values do not change the response.
        /// </summary>
        public async Task<ActionResult> GetDefaultSettingsRead(DataSourceRequest command, string pluginFolderName, int storeId)
        {
            var model = new List<ResetDefaultSettingsModel>();

            if (!String.IsNullOrWhiteSpace(pluginFolderName))
            {
                model = await this.GetDefaultPluginSettingsAsync(pluginFolderName, storeId);
            }

            var gridModel = new DataSourceResult
            {
                Data = model,
                Total = model.Count,
            };

            return Json(gridModel);
        }

        /// <summary>
        /// Runs only when the posted form carries a "save" value. It rebuilds the
        /// differing-settings list for the store and writes each selected key's default back.
        /// </summary>
        [HttpPost, FormValueRequired("save")]
        public async Task<ActionResult> ResetSettingsByIds(string[] selectedSettingsKeys, int storeId, string pluginFolderName)
        {
            var defaultSettingsList = new List<ResetDefaultSettingsModel>();

            if (!String.IsNullOrWhiteSpace(pluginFolderName))
            {
                defaultSettingsList = await this.GetDefaultPluginSettingsAsync(pluginFolderName, storeId);
            }

            if (selectedSettingsKeys != null)
            {
                foreach (var key in selectedSettingsKeys)
                {
                    // A key with no value stored for this store or shared is skipped. Because of
                    // the shared fallback, a key that has only a shared value gets a
                    // store-specific value written for a store scope.
                    var currentSetting = await _settingService.GetSettingByKeyAsync<string>(key, null, storeId, true);

                    if (currentSetting != null)
                    {
                        // List keys are lowercase, so a posted key matches only in that form. A
                        // key whose stored value already equals its default is absent from the
                        // list and left untouched.
                        var defaultSetting = defaultSettingsList.FirstOrDefault(x => x.Key == key);

                        if (defaultSetting != null)
                        {
                            await _settingService.SetSettingAsync(key, defaultSetting.DefaultValue, storeId, false);
                        }
                    }
                }

                // Cache clearing is turned off for each write above, so this single clear makes
                // all the changes visible.
                await _settingService.ClearCacheAsync();
            }

            // The success text is returned even when no key was posted or nothing changed.
            var settingsUpdatedSuccessfullyMessage = await this._localizationService.GetResourceAsync("ObneRia.Plugins.Admin.ResetDefaultSettings.SettingsUpdatedSuccessfully");

            return Content(settingsUpdatedSuccessfullyMessage);
        }

        /// <summary>
        /// Builds the URL for the setting controller's store-scope action with the chosen store and
        /// return URL, queues a success notification, and then redirects there.
        /// </summary>
        public async Task<ActionResult> ChangeStoreScopeConfigurationWithSuccessMessage(string returnUrl, int selectedStoreId)
        {
            var redirectUrl = this.Url.Action("ChangeStoreScopeConfiguration", "Setting", new { storeid = selectedStoreId, returnUrl = returnUrl });

            this.SuccessNotification(await this._localizationService.GetResourceAsync("ObneRia.Plugins.Admin.ResetDefaultSettings.SuccessMessage"));

            return Redirect(redirectUrl);
        }

        /// <summary>
        /// Returns one row per setting name whose value, stored for storeId or shared, differs from
        /// the default. Files are read in order, and the first file to define a name wins because
        /// names are recorded lowercase in uniqueSettigns. Later duplicates are ignored, including
        /// a repeat of the plugin's own path in the installed list.
        /// </summary>
        private async Task<List<ResetDefaultSettingsModel>> GetDefaultPluginSettingsAsync(string pluginFolderName, int storeId = 0)
        {
            var model = new List<ResetDefaultSettingsModel>();
            var uniqueSettigns = new List<string>();
            var settingsFilePaths = new List<string>();

            // This needs to be the first one in order to get the latests settings.
            settingsFilePaths.Add(NopFileProvider.MapPath($"~/Plugins/{pluginFolderName}/Settings.xml"));
            // These paths come from every installed plugin in the group, so the named plugin's
            // path can appear twice in the list.
            settingsFilePaths.AddRange(await GetPluginsDefaultSettingsFilePathsAsync());

            // Stays false until the first existing file has been processed. If the named plugin's
            // own file is missing, the next existing file is read without the name filter.
            var isPluginSettingsFile = false;

            foreach (var filePath in settingsFilePaths)
            {
                if (System.IO.File.Exists(filePath))
                {
                    FileStream settingsFileStream = null;
                    try
                    {
                        settingsFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                        // The root must be Settings, with Setting children that hold a Name
                        // attribute and a Value element; an entry lacking either is skipped.
                        var settingElement = XDocument.Load(settingsFileStream).Element("Settings");
                        if (settingElement == null)
                        {
                            throw new InvalidOperationException("Settings element not found in file {0}");
                        }

                        var settingNodes = settingElement.Elements("Setting");
                        foreach (var settingNode in settingNodes)
                        {
                            var settingNameAttr = settingNode.Attribute("Name");
                            var settingValueElement = settingNode.Element("Value");

                            if (settingNameAttr != null && settingValueElement != null)
                            {
                                var settingName = settingNameAttr.Value;

                                // Settings files after the first one contribute only selector, widget zone and integration settings.
                                if (!isPluginSettingsFile || 
                                    settingName.ToLower().Contains("selector") || 
                                    settingName.ToLower().Contains("widgetzone") ||
                                    settingName.ToLower().Contains("integration"))
                                {
                                    // A blank name is skipped without being recorded.
                                    if (!String.IsNullOrWhiteSpace(settingName) && !uniqueSettigns.Contains(settingName.ToLowerInvariant()))
                                    {
                                        // A null result means no value is stored for the store or
                                        // shared. Such a name is still recorded below, so later
                                        // files cannot supply it.
                                        var currentSettingValue = await _settingService.GetSettingByKeyAsync<string>(settingName, storeId: storeId, loadSharedValueIfNotFound: true);
                                        var defaultSettingValue = settingValueElement.Value;

                                        // Capitalized booleans are lowercased on both sides so
                                        // that a stored True and a default true compare equal. For
                                        // example, stored False against default true gives a row
                                        // with false and true.
                                        if (currentSettingValue == "True" || currentSettingValue == "False")
                                        {
                                            currentSettingValue = currentSettingValue.ToLowerInvariant();
                                        }

                                        if (defaultSettingValue == "True" || defaultSettingValue == "False")
                                        {
                                            defaultSettingValue = defaultSettingValue.ToLowerInvariant();
                                        }

                                        if (currentSettingValue != null
                                            && currentSettingValue != defaultSettingValue)
                                        {
                                            // The row key and DefaultValue are the normalized
                                            // forms, and ResetSettingsByIds writes DefaultValue
                                            // exactly as it appears here.
                                            model.Add(new ResetDefaultSettingsModel()
                                            {
                                                Key = settingName.ToLowerInvariant(),
                                                CurrentValue = currentSettingValue,
                                                DefaultValue= defaultSettingValue
                                            });
                                        }

                                        uniqueSettigns.Add(settingName.ToLowerInvariant());
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failure in one file is logged, and reading continues with the next
                        // file; rows already added from the failed file are kept.
                        await EngineContext.Current.Resolve<ILogger>().InsertLogAsync(global::Nop.Core.Domain.Logging.LogLevel.Error, String.Format("Error reading settings from file {0}", filePath), ex.ToString());
                    }
                    finally
                    {
                        if (settingsFileStream != null)
                        {
                            settingsFileStream.Close();
                        }
                    }

                    // Set even when the file failed to parse, so the filter applies to every later
                    // file.
                    isPluginSettingsFile = true;
                }
            }

            return model;
        }

        /// <summary>
        /// Builds a Settings.xml path under the system name of each installed plugin in the
        /// norveRia group. Plugins whose system name contains "Theme", with that exact casing, are
        /// skipped.
        /// </summary>
        private async Task<IList<string>> GetPluginsDefaultSettingsFilePathsAsync()
        {
            var pluginDescriptors = (await this._pluginService.GetPluginsAsync<BasePluginnorveRia>(LoadPluginsMode.InstalledOnly, null, 0, "norveRia"))
                                        .Where(p => !p.PluginDescriptor.SystemName.Contains("Theme"));
            var pluginSettingsPaths = new List<string>();

            foreach (var pluginDescriptor in pluginDescriptors)
            {
                pluginSettingsPaths.Add(NopFileProvider.MapPath($"~/Plugins/{pluginDescriptor.PluginDescriptor.SystemName}/Settings.xml"));
            }

            return pluginSettingsPaths;
        }

        #endregion
    }
}
