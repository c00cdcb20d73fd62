/*
 * Reads XML files from a plugin's folder under ~/Plugins and applies them to the store: widget
 * zones are returned as a list, locale resources are inserted per language or deleted by name, and
 * settings are saved or deleted. ReadResources and ReadSettings parse the files that each install
 * and uninstall pair shares, so an uninstall removes the names that those same files list.
 * Installing never replaces an existing resource, and replaces stored settings only when asked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Services.Configuration;
using Nop.Services.Localization;

namespace ObneRia.Nop.Framework
{
    public class InstallHelper : IInstallHelper
    {
        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        private readonly ISettingService _settingService;

        public InstallHelper(ILanguageService languageService, ILocalizationService localizationService, ISettingService settingService)
        {
            _languageService = languageService;
            _localizationService = localizationService;
            _settingService = settingService;
        }

        public IEnumerable<string> GetSupportedWidgetZones(string pluginFolderName)
        {
            var filePath = CommonHelper.MapPath("~/Plugins/" + pluginFolderName + "/SupportedWidgetZones.xml");

            if (!File.Exists(filePath))
            {
                return Enumerable.Empty<string>();
            }

            // Values are trimmed and empty or whitespace-only WidgetZone elements are dropped.
            return XDocument.Load(filePath).Root.Elements("WidgetZone")
                .Select(x => x.Value.Trim())
                .Where(x => x.Length > 0)
                .ToList();
        }

        private static IEnumerable<Tuple<string, string>> ReadResources(string filePath)
        {
            // Elements without a Name attribute are skipped; a missing Value element gives an
            // empty string, so the resource is still inserted with empty text.
            return XDocument.Load(filePath).Root.Elements("LocaleResource")
                .Where(x => x.Attribute("Name") != null)
                .Select(x => Tuple.Create(x.Attribute("Name").Value, (string)x.Element("Value") ?? string.Empty))
                .ToList();
        }

        public void InstallLocaleResources(string pluginFolderName, string resourceSetName)
        {
            var folder = CommonHelper.MapPath("~/Plugins/" + pluginFolderName + "/Resources");

            foreach (var language in _languageService.GetAllLanguages(true))
            {
                // For set "Resources" and culture "en-US" this is "Resources.en-us.xml"; a null
                // culture gives "Resources..xml", which then falls back.
                var filePath = Path.Combine(folder, resourceSetName + "." + (language.LanguageCulture ?? string.Empty).ToLowerInvariant() + ".xml");

                if (!File.Exists(filePath))
                {
                    filePath = Path.Combine(folder, resourceSetName + ".en-us.xml");
                }

                // A language with neither its own file nor the en-us file gets no resources.
                if (!File.Exists(filePath))
                {
                    continue;
                }

                foreach (var resource in ReadResources(filePath))
                {
                    // Resources a language already has are kept, so a reinstall leaves edited
                    // translations alone.
                    if (_localizationService.GetLocaleStringResourceByName(resource.Item1, language.Id) == null)
                    {
                        _localizationService.InsertLocaleStringResource(new LocaleStringResource
                        {
                            LanguageId = language.Id,
                            ResourceName = resource.Item1,
                            ResourceValue = resource.Item2
                        });
                    }
                }
            }
        }

        public void UninstallLocaleResources(string pluginFolderName)
        {
            var folder = CommonHelper.MapPath("~/Plugins/" + pluginFolderName + "/Resources");

            // Without the Resources folder nothing is deleted.
            if (!Directory.Exists(folder))
            {
                return;
            }

            // Names come from every XML file in the folder, of any set or culture, and are
            // deduplicated case-insensitively so each is looked up once per language.
            var names = Directory.GetFiles(folder, "*.xml")
                .SelectMany(ReadResources)
                .Select(x => x.Item1)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            foreach (var language in _languageService.GetAllLanguages(true))
            {
                foreach (var resource in names.Select(name => _localizationService.GetLocaleStringResourceByName(name, language.Id)).Where(r => r != null))
                {
                    _localizationService.DeleteLocaleStringResource(resource);
                }
            }
        }

        private static IList<Tuple<string, string>> ReadSettings(string pluginFolderName)
        {
            var filePath = CommonHelper.MapPath("~/Plugins/" + pluginFolderName + "/Settings.xml");

            if (!File.Exists(filePath))
            {
                // A missing Settings.xml gives an empty list, so both install and uninstall of
                // settings do nothing.
                return new List<Tuple<string, string>>();
            }

            // A Setting needs both a Name attribute and a Value element; the value may be empty
            // text.
            return XDocument.Load(filePath).Root.Elements("Setting")
                .Where(x => x.Attribute("Name") != null && x.Element("Value") != null)
                .Select(x => Tuple.Create(x.Attribute("Name").Value, x.Element("Value").Value))
                .ToList();
        }

        public void InstallDefaultPluginSettings(string pluginFolderName, bool overwrite)
        {
            foreach (var setting in ReadSettings(pluginFolderName))
            {
                // With overwrite false, only names with no stored setting are written.
                if (overwrite || _settingService.GetSettingByName(setting.Item1) == null)
                {
                    _settingService.SetSetting(setting.Item1, setting.Item2);
                }
            }
        }

        public void UninstallDefaultPluginSettings(string pluginFolderName)
        {
            // Listed names that have no stored setting are skipped.
            foreach (var setting in ReadSettings(pluginFolderName).Select(s => _settingService.GetSettingByName(s.Item1)).Where(s => s != null))
            {
                _settingService.DeleteSetting(setting);
            }
        }
    }
}
