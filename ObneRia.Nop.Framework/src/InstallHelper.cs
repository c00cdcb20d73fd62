/*
 * Reads XML files from a plugin's folder under ~/Plugins/ and turns them into locale resources,
 * settings and widget zone lists. Locale resources come from Resources/{set}.{culture}.xml, with
 * en-us as the fallback file. Installing them only adds names a language lacks, and uninstalling
 * deletes every name found in any XML file of that folder. Settings come from Settings.xml through
 * ReadSettings, which both install and uninstall use, so uninstall removes just the names the file
 * lists. Widget zones come either from SupportedWidgetZones.xml or from a comma-separated setting
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;

namespace ObneRia.Nop.Framework
{
    public class InstallHelper : IInstallHelper
    {
        private readonly INopFileProvider _fileProvider;
        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        private readonly ISettingService _settingService;

        public InstallHelper(INopFileProvider fileProvider,
            ILanguageService languageService,
            ILocalizationService localizationService,
            ISettingService settingService)
        {
            _fileProvider = fileProvider;
            _languageService = languageService;
            _localizationService = localizationService;
            _settingService = settingService;
        }

        public Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginFolderName)
        {
            var filePath = _fileProvider.MapPath($"~/Plugins/{pluginFolderName}/SupportedWidgetZones.xml");

            if (!_fileProvider.FileExists(filePath))
            {
                return Task.FromResult(Enumerable.Empty<string>());
            }

            // Only direct WidgetZone children of the root count, and the root's own name is not
            // checked. A missing root yields an empty list. For the elements " home_top " and an
            // empty one, the result is ["home_top"].
            var widgetZones = XDocument.Load(filePath).Root?.Elements("WidgetZone")
                .Select(x => x.Value.Trim())
                .Where(x => x.Length > 0)
                .ToList() ?? new List<string>();

            return Task.FromResult<IEnumerable<string>>(widgetZones);
        }

        public async Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginSystemName, string settingKey, int storeScope)
        {
            // Reads the value for the given store scope, with an empty default; the last argument
            // lets the shared value serve when the store has none.
            var value = await _settingService.GetSettingByKeyAsync(settingKey, string.Empty, storeScope, true);

            // A null value is treated as empty, and blank items are dropped. For example, " a, ,b
            // " becomes ["a", "b"].
            return (value ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }

        /// <summary>
        /// The root must be named Language. LocaleResource elements without a Name attribute are
        /// skipped, and a missing Value element gives an empty value. The file is loaded on call,
        /// but the elements are read only when the result is enumerated.
        /// </summary>
        private static IEnumerable<(string Name, string Value)> ReadResources(string filePath)
        {
            return XDocument.Load(filePath).Element("Language")?.Elements("LocaleResource")
                .Where(x => x.Attribute("Name") != null)
                .Select(x => (x.Attribute("Name").Value, x.Element("Value")?.Value ?? string.Empty))
                ?? Enumerable.Empty<(string, string)>();
        }

        public async Task InstallLocaleResourcesAsync(string pluginSystemName, string resourceSetName)
        {
            var folder = _fileProvider.MapPath($"~/Plugins/{pluginSystemName}/Resources");

            // The true argument includes unpublished languages, so they get resources too.
            foreach (var language in await _languageService.GetAllLanguagesAsync(true))
            {
                // The culture is lowered to build the file name: for "en-US" and set "Resources"
                // the file is Resources.en-us.xml.
                var filePath = Path.Combine(folder, $"{resourceSetName}.{language.LanguageCulture?.ToLowerInvariant()}.xml");

                if (!_fileProvider.FileExists(filePath))
                {
                    // A language without its own file gets the English texts; when even that file
                    // is missing, the language is skipped.
                    filePath = Path.Combine(folder, $"{resourceSetName}.en-us.xml");
                }

                if (!_fileProvider.FileExists(filePath))
                {
                    continue;
                }

                foreach (var (name, value) in ReadResources(filePath))
                {
                    // A resource is inserted only when the language has none of that name yet.
                    // Existing values are kept, and a rerun adds just new names.
                    if (await _localizationService.GetLocaleStringResourceByNameAsync(name, language.Id, false) == null)
                    {
                        await _localizationService.InsertLocaleStringResourceAsync(new LocaleStringResource
                        {
                            LanguageId = language.Id,
                            ResourceName = name,
                            ResourceValue = value
                        });
                    }
                }
            }
        }

        public async Task UninstallLocaleResourcesAsync(string pluginSystemName)
        {
            // Names come from every XML file in the folder, whatever its culture, and are
            // deduplicated ignoring case. "A.b" and "a.B" lead to one delete.
            var names = _fileProvider.GetFiles(_fileProvider.MapPath($"~/Plugins/{pluginSystemName}/Resources"), "*.xml")
                .SelectMany(ReadResources)
                .Select(x => x.Name)
                .Distinct(StringComparer.OrdinalIgnoreCase);

            foreach (var name in names)
            {
                await _localizationService.DeleteLocaleResourceAsync(name);
            }
        }

        private IEnumerable<(string Name, string Value)> ReadSettings(string pluginFolderName)
        {
            var filePath = _fileProvider.MapPath($"~/Plugins/{pluginFolderName}/Settings.xml");

            if (!_fileProvider.FileExists(filePath))
            {
                return Enumerable.Empty<(string, string)>();
            }

            // A setting needs both a Name attribute and a Value element. The list is built here,
            // so the file is read once per call.
            return XDocument.Load(filePath).Element("Settings")?.Elements("Setting")
                .Where(x => x.Attribute("Name") != null && x.Element("Value") != null)
                .Select(x => (x.Attribute("Name").Value, x.Element("Value").Value))
                .ToList() ?? new List<(string, string)>();
        }

        public async Task InstallDefaultPluginSettingsAsync(string pluginFolderName, bool overwrite)
        {
            foreach (var (name, value) in ReadSettings(pluginFolderName))
            {
                // Without overwrite, a setting that already exists keeps its value.
                if (overwrite || await _settingService.GetSettingAsync(name) == null)
                {
                    await _settingService.SetSettingAsync(name, value);
                }
            }
        }

        public async Task UninstallDefaultPluginSettingsAsync(string pluginFolderName)
        {
            // Contains compares case-sensitively, so a stored setting matches only if its name is
            // the lowercase form of a listed name: "MyPlugin.Key" matches a stored "myplugin.key".
            var names = ReadSettings(pluginFolderName).Select(x => x.Name.ToLowerInvariant()).ToList();

            // Every setting is loaded and filtered by name only, so entries of that name for every
            // store are deleted.
            foreach (var setting in (await _settingService.GetAllSettingsAsync()).Where(s => names.Contains(s.Name)))
            {
                await _settingService.DeleteSettingAsync(setting);
            }
        }
    }
}
