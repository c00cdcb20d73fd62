/*
 * Reads and writes settings per language by keeping each localized value under its own key, built
 * from the shared key plus a language suffix. All storage goes through the wrapped setting
 * service. Reads can fall back to the shared value, and writes with no language go to the shared
 * key itself.
 */
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Configuration;
using System.Threading.Tasks;

namespace ObneRia.Nop.Services.Configuration
{
    public class LocalizedSettingService : ILocalizedSettingService
    {
        #region Properties

        private ISettingService SettingService { get; set; }

        #endregion

        #region Constructor
        public LocalizedSettingService(ISettingService settingsService)
        {
            this.SettingService = settingsService;
        }

        #endregion

        #region Methods

        public virtual async Task<T> GetSettingByKeyAsync<T>(
            string key,
            Language language,
            T defaultValue = default,
            bool loadSharedValueIfNotFound = false)
        {
            string value = null;
            var settingValue = defaultValue;

            if (language != null)
            {
                // For key "x" and language Id 2 this reads "x.languageid.2" as a raw string.
                // Conversion to T happens below, and only when that string is used.
                var key1 = key + ".languageid." + language.Id;
                value = await this.SettingService.GetSettingByKeyAsync<string>(key1);
            }

            // The shared key is read when no language is given. It is also read when the language
            // value is blank and the fallback flag is set. Otherwise a stored language value is
            // converted as is.
            if (language == null || (string.IsNullOrWhiteSpace(value) && loadSharedValueIfNotFound))
            {
                settingValue = await this.SettingService.GetSettingByKeyAsync(key, defaultValue);
            }
            else if (value != null)
            {
                // Reached when a language value exists but the fallback branch was not taken, so a
                // whitespace-only stored string is still passed to the converter. A null value
                // leaves defaultValue in place.
                settingValue = CommonHelper.To<T>(value);
            }

            return settingValue;
        }

        public virtual async Task SetSettingAsync<T>(string key, T value, Language language)
        {
            var key1 = key;
            if (language != null)
            {
                key1 = key + ".languageid." + language.Id;
            }

            await this.SettingService.SetSettingAsync<T>(key1, value);
        }

        #endregion
    }
}
