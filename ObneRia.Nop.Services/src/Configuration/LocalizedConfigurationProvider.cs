/*
 * Loads and saves a settings object of type TSettings for one language at a time. Each property
 * that can be both read and written maps to a localized setting whose key is the type name, a dot
 * and the property name. Values pass through the TypeDescriptor converter of the property's type,
 * using the invariant culture. The class caches one instance together with its language id, so
 * calls that alternate between languages reload the settings each time. Async service calls are
 * blocked on with Result and Wait.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ObneRia.Nop.Core;
using Nop.Services.Localization;

namespace ObneRia.Nop.Services.Configuration
{
    public class LocalizedConfigurationProvider<TSettings> : ILocalizedConfigurationProvider<TSettings>
    {
        #region Properties

        private ILocalizedSettingService LocalizedSettingsService { get; set; }

        private ILanguageService LanguageService { get; set; }

        private bool SettingsInitialized { get; set; }

        private int SettingsLanguageId { get; set; }

        public TSettings Settings { get; protected set; }

        #endregion

        #region Ctor

        public LocalizedConfigurationProvider(
            ILocalizedSettingService localizedSettingsService,
            ILanguageService languageService)
        {
            this.LocalizedSettingsService = localizedSettingsService;
            this.LanguageService = languageService;
        }

        #endregion

        #region Methods

        public TSettings GetSettings(int languageId)
        {
            return this.GetSettingsInternal(languageId);
        }

        public void SaveSettings(TSettings settings, int languageId)
        {
            this.SaveSettingsInternal(settings, languageId);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// A property keeps the default value of the new instance when its stored setting is null
        /// or its type cannot be converted from a string. For example, property Title on a class
        /// named MySettings is read from the key "MySettings.Title".
        /// </summary>
        private TSettings GetSettingsInternal(int languageId)
        {
            // Once loaded, this instance is returned for later calls with the same languageId.
            if (this.SettingsInitialized && this.SettingsLanguageId == languageId)
            {
                return this.Settings;
            }

			var language = this.LanguageService.GetLanguageById(languageId);

			// Requires a parameterless constructor. The cached instance is replaced before
			// loading, so an instance held by an earlier caller for another language is no longer
			// the cached one.
			this.Settings = Activator.CreateInstance<TSettings>();

            foreach (var prop in typeof(TSettings).GetProperties().Where(prop => prop.CanWrite && prop.CanRead)
                .Select(prop => new { prop, setting = this.LocalizedSettingsService.GetSettingByKeyAsync<string>(typeof(TSettings).Name + "." + prop.Name, language).Result })
                .Where(c => c.setting != null)
                .Where(c => TypeDescriptor.GetConverter(c.prop.PropertyType).CanConvertFrom(typeof(string)))
                .Select(c => new { c, value = TypeDescriptor.GetConverter(c.prop.PropertyType).ConvertFromInvariantString(c.setting) })
                .Select(c => new { c.c.prop, c.value }))
            {
                prop.prop.SetValue(this.Settings, prop.value, null);
            }

            this.SettingsInitialized = true;
            this.SettingsLanguageId = languageId;
            return this.Settings;
        }

        private void SaveSettingsInternal(TSettings settings, int languageId)
        {
            // Only properties that can be converted from a string are written, which matches the
            // set of properties GetSettingsInternal can read back.
            foreach (var prop in typeof(TSettings).GetProperties().Where(prop => prop.CanWrite && prop.CanRead)
                .Where(prop => TypeDescriptor.GetConverter(prop.PropertyType).CanConvertFrom(typeof(string))))
            {
                var key = typeof(TSettings).Name + "." + prop.Name;
                dynamic value = prop.GetValue(settings, null);
                var language = this.LanguageService.GetLanguageById(languageId);

                // A null value is stored as an empty string, so the key is overwritten rather than
                // left with its old value.
                if (value != null)
                {
                    this.LocalizedSettingsService.SetSettingAsync(key, value, language).Wait();
                }
                else
                {
                    this.LocalizedSettingsService.SetSettingAsync(key, string.Empty, language).Wait();
                }
            }

            // The saved instance becomes the cached one for this language.
            this.Settings = settings;
            this.SettingsInitialized = true;
            this.SettingsLanguageId = languageId;
        }

        #endregion
    }
}
