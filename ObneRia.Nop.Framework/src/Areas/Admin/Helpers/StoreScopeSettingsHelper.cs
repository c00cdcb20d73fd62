using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Nop.Core.Configuration;
using Nop.Services.Configuration;

namespace ObneRia.Nop.Framework.Areas.Admin.Helpers
{
    /// <summary>
    /// Reads and saves a settings object's values for the admin's store scope.
    /// </summary>
    public class StoreScopeSettingsHelper<TSettings> where TSettings : ISettings, new()
    {
        private readonly TSettings _generalSettings;
        private readonly int _storeScope;
        private readonly ISettingService _settingService;

        public StoreScopeSettingsHelper(TSettings generalSettings, int storeScope, ISettingService settingService)
        {
            _generalSettings = generalSettings;
            _storeScope = storeScope;
            _settingService = settingService;
        }

        /// <summary>
        /// Whether the store of the scope has a value of its own.
        /// </summary>
        public async Task<bool> SettingExistsAsync<TProp>(Expression<Func<TSettings, TProp>> keySelector)
        {
            return await _settingService.SettingExistsAsync(_generalSettings, keySelector, _storeScope);
        }

        /// <summary>
        /// All stores' value with no scope; with a scope the store's own value when overridden,
        /// else the store's value is removed.
        /// </summary>
        public async Task SaveStoreSettingAsync<TProp>(bool overrideSetting, Expression<Func<TSettings, TProp>> settingKeySelector)
        {
            await _settingService.SaveSettingOverridablePerStoreAsync(_generalSettings, settingKeySelector, overrideSetting, _storeScope, false);
        }
    }
}
