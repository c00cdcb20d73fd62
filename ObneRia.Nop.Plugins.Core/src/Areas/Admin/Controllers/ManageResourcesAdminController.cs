/*
 * Lets an admin view and edit a plugin's string resources for one language. ManageResourcesRead
 * lists every entry in the plugin's English resource file through GetDefaultPluginResourcesAsync,
 * showing the language's current value beside the file's value. ManageResourcesUpdate and
 * ManageResourcesDelete then write or remove the stored resource for a key and language. The
 * localization service is the only shared state.
 */
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Infrastructure;
using Nop.Core.Domain.Localization;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Web.Framework.Kendoui;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using System.Text.RegularExpressions;
using ObneRia.Nop.Plugins.Core.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.Core.Areas.Admin.Controllers
{
    [ManagePluginsAdminAuthorize("", true)]
    public class ManageResourcesAdminController : BasenorveRiaAdminController
    {
        #region Fields

        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public ManageResourcesAdminController(ILocalizationService localizationService)
        {
            this._localizationService = localizationService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an empty grid when the folder name is blank or the file is missing; otherwise it
        /// returns the whole list, with Total set to its length.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ManageResourcesRead(DataSourceRequest command, string pluginFolderName, int languageId, bool includeAdminResources)
        {
            var model = new List<ResetDefaultSettingsModel>();

            if (!String.IsNullOrWhiteSpace(pluginFolderName))
            {
                model = await this.GetDefaultPluginResourcesAsync(pluginFolderName, languageId, includeAdminResources);
            }

            var gridModel = new DataSourceResult
            {
                Data = model,
                Total = model.Count,
            };

            return Json(gridModel);
        }

        /// <summary>
        /// Upserts: an existing resource for the key and language gets currentValue, and otherwise
        /// a new one is inserted with it. The grid's defaultValue is not written.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ManageResourcesUpdate(DataSourceRequest command, string key, string currentValue, string defaultValue, int languageId)
        {
            var lsr = await _localizationService.GetLocaleStringResourceByNameAsync(key, languageId, false);
            if (lsr != null)
            {
                lsr.ResourceValue = currentValue;

                await this._localizationService.UpdateLocaleStringResourceAsync(lsr);
            }
            else
            {
                await this._localizationService.InsertLocaleStringResourceAsync(new LocaleStringResource
                {
                    LanguageId = languageId,
                    ResourceName = key,
                    ResourceValue = currentValue
                });
            }

            return new NullJsonResult();
        }

        /// <summary>
        /// Deleting a key that has no resource for the language does nothing and still returns an
        /// empty JSON result.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ManageResourcesDelete(DataSourceRequest command, string key, int languageId)
        {
            var lsr = await this._localizationService.GetLocaleStringResourceByNameAsync(key, languageId, false);

            if (lsr != null)
            {
                await this._localizationService.DeleteLocaleStringResourceAsync(lsr);
            }

            return new NullJsonResult();
        }

        /// <summary>
        /// Reads Resources/Resources.en-us.xml from the plugin folder whatever languageId is;
        /// languageId only selects the stored value shown beside each entry. Unlike the settings
        /// list, every entry is returned even when the current and default values are equal, and
        /// duplicates are not merged.
        /// </summary>
        private async Task<List<ResetDefaultSettingsModel>> GetDefaultPluginResourcesAsync(string pluginFolderName, int languageId, bool includeAdminResources)
        {
            var model = new List<ResetDefaultSettingsModel>();
            var filePath = NopFileProvider.MapPath($"~/Plugins/{pluginFolderName}/Resources/Resources.en-us.xml");

            if (!System.IO.File.Exists(filePath))
            {
                return model;
            }

                FileStream settingsFileStream = null;
                try
                {
                    settingsFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                    // The root must be Language, with LocaleResource children that carry a Name
                    // attribute and a Value element; incomplete or blank-named entries are
                    // skipped.
                    var settingElement = XDocument.Load(settingsFileStream).Element("Language");
                    if (settingElement == null)
                    {
                        throw new InvalidOperationException("Language element not found in file {0}");
                    }

                    var settingNodes = settingElement.Elements("LocaleResource");
                    foreach (var settingNode in settingNodes)
                    {
                        var resourceNameAttr = settingNode.Attribute("Name");
                        var resourceValueElement = settingNode.Element("Value");

                        if (resourceNameAttr != null && resourceValueElement != null)
                        {
                            var settingName = resourceNameAttr.Value;

                            if (!String.IsNullOrWhiteSpace(settingName))
                            {
                                // Matches names containing obneria, themes, a word and admin, each
                                // separated by any single character, ignoring case. For example,
                                // ObneRia.Themes.Dark.Admin.Title matches and is left out unless
                                // includeAdminResources is true.
                                var regex = new Regex(@"(obneria.themes.(\w+).admin)", RegexOptions.IgnoreCase);
                                if (includeAdminResources || !regex.IsMatch(settingName))
                                {
                                    // Logging is off, the default is empty and
                                    // returnEmptyIfNotFound is set, so a resource missing for the
                                    // language comes back as an empty string rather than its key.
                                    // The row then shows an empty current value.
                                    var currentResourceValue = await this._localizationService.GetResourceAsync(settingName, languageId, false, String.Empty, true);

                                    if (currentResourceValue != null)
                                    {
                                        model.Add(new ResetDefaultSettingsModel()
                                        {
                                            Key = settingName.ToLowerInvariant(),
                                            CurrentValue = currentResourceValue,
                                            DefaultValue = resourceValueElement.Value
                                        });
                                    }
                                }
                                
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Errors are logged, and the rows gathered before the failure are still
                    // returned.
                    await EngineContext.Current.Resolve<ILogger>().InsertLogAsync(global::Nop.Core.Domain.Logging.LogLevel.Error, String.Format("Error reading resources from file {0}", filePath), ex.ToString());
                }
                finally
                {
                    if (settingsFileStream != null)
                    {
                        settingsFileStream.Close();
                    }
                }
            

            return model;
        }

        #endregion
    }
}
