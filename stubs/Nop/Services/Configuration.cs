// Stand-in for the host platform: settings stored as rows of the Setting table.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<Setting> GetSettingByIdAsync(int settingId);
        Task<Setting> GetSettingAsync(string key, int storeId = 0, bool loadSharedValueIfNotFound = false);
        Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
        T GetSettingByKey<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
        Task SetSettingAsync<T>(string key, T value, int storeId = 0, bool clearCache = true);
        Task<System.Collections.Generic.IList<Setting>> GetAllSettingsAsync();
        Task InsertSettingAsync(Setting setting, bool clearCache = true);
        Task UpdateSettingAsync(Setting setting, bool clearCache = true);
        Task DeleteSettingAsync(Setting setting);
        Task DeleteSettingAsync<T>() where T : ISettings, new();
        Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
        Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);
        ISettings LoadSetting(Type type, int storeId = 0);
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
        Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();
        Task ClearCacheAsync();
        string GetSettingKey<TSettings, T>(TSettings settings, Expression<Func<TSettings, T>> keySelector) where TSettings : ISettings, new();
    }

    public class SettingService : ISettingService
    {
        private readonly IRepository<Setting> _settingRepository;

        public SettingService(IRepository<Setting> settingRepository)
        {
            _settingRepository = settingRepository;
        }

        /// <summary>
        /// Keys are trimmed and lower-cased before every lookup and write, so any casing of the
        /// same name reaches the same row.
        /// </summary>
        private static string Normalize(string key) => (key ?? string.Empty).Trim().ToLowerInvariant();

        public Task<Setting> GetSettingByIdAsync(int settingId) => _settingRepository.GetByIdAsync(settingId);

        public Task<Setting> GetSettingAsync(string key, int storeId = 0, bool loadSharedValueIfNotFound = false)
        {
            key = Normalize(key);
            var settings = _settingRepository.Table.Where(s => s.Name == key).ToList();
            var setting = settings.FirstOrDefault(s => s.StoreId == storeId);
            // A store-specific row wins, and the shared row with store 0 is used only when a store
            // above 0 was asked for and the caller allowed the fallback.
            if (setting == null && storeId > 0 && loadSharedValueIfNotFound)
                setting = settings.FirstOrDefault(s => s.StoreId == 0);
            return Task.FromResult(setting);
        }

        public async Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
        {
            if (string.IsNullOrEmpty(key))
                return defaultValue;
            var setting = await GetSettingAsync(key, storeId, loadSharedValueIfNotFound);
            return setting != null ? CommonHelper.To<T>(setting.Value) : defaultValue;
        }

        public T GetSettingByKey<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false) =>
            GetSettingByKeyAsync(key, defaultValue, storeId, loadSharedValueIfNotFound).GetAwaiter().GetResult();

        public async Task SetSettingAsync<T>(string key, T value, int storeId = 0, bool clearCache = true)
        {
            key = Normalize(key);
            var valueStr = CommonHelper.ConvertToString(value) ?? string.Empty;
            var setting = _settingRepository.Table.FirstOrDefault(s => s.Name == key && s.StoreId == storeId);
            if (setting != null)
            {
                setting.Value = valueStr;
                await _settingRepository.UpdateAsync(setting);
            }
            else
                await _settingRepository.InsertAsync(new Setting { Name = key, Value = valueStr, StoreId = storeId });
        }

        public Task<System.Collections.Generic.IList<Setting>> GetAllSettingsAsync() =>
            _settingRepository.GetAllAsync(q => q.OrderBy(s => s.Name).ThenBy(s => s.StoreId));

        public Task InsertSettingAsync(Setting setting, bool clearCache = true) => _settingRepository.InsertAsync(setting);
        public Task UpdateSettingAsync(Setting setting, bool clearCache = true) => _settingRepository.UpdateAsync(setting);
        public Task DeleteSettingAsync(Setting setting) => _settingRepository.DeleteAsync(setting);

        public async Task DeleteSettingAsync<T>() where T : ISettings, new()
        {
            var prefix = Normalize(typeof(T).Name) + ".";
            await _settingRepository.DeleteAsync(s => s.Name.StartsWith(prefix));
        }

        public async Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
        {
            var setting = await GetSettingAsync(GetSettingKey(settings, keySelector), storeId);
            if (setting != null)
                await DeleteSettingAsync(setting);
        }

        public async Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
            await GetSettingAsync(GetSettingKey(settings, keySelector), storeId) != null;

        public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() => (T)await LoadSettingAsync(typeof(T), storeId);

        public Task<ISettings> LoadSettingAsync(Type type, int storeId = 0) => Task.FromResult(LoadSetting(type, storeId));

        public ISettings LoadSetting(Type type, int storeId = 0)
        {
            var settings = (ISettings)Activator.CreateInstance(type);
            var prefix = Normalize(type.Name) + ".";
            var rows = _settingRepository.Table.Where(s => s.Name.StartsWith(prefix) && (s.StoreId == 0 || s.StoreId == storeId)).ToList();
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite))
            {
                var key = prefix + prop.Name.ToLowerInvariant();
                // A row for the requested store overrides the shared store-0 row for the same
                // property; properties without a row keep the value the new instance was built
                // with.
                var row = rows.FirstOrDefault(s => s.Name == key && s.StoreId == storeId) ?? rows.FirstOrDefault(s => s.Name == key && s.StoreId == 0);
                if (row == null)
                    continue;
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(prop.PropertyType);
                if (!converter.CanConvertFrom(typeof(string)))
                    continue;
                prop.SetValue(settings, CommonHelper.To(row.Value, prop.PropertyType));
            }
            return settings;
        }

        public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
        {
            foreach (var prop in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite))
            {
                if (!System.ComponentModel.TypeDescriptor.GetConverter(prop.PropertyType).CanConvertFrom(typeof(string)))
                    continue;
                await SetSettingAsync(typeof(T).Name + "." + prop.Name, prop.GetValue(settings), storeId);
            }
        }

        public async Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new() =>
            await SetSettingAsync(GetSettingKey(settings, keySelector), keySelector.Compile()(settings), storeId);

        public async Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
        {
            if (overrideForStore || storeId == 0)
                await SaveSettingAsync(settings, keySelector, storeId);
            else
                await DeleteSettingAsync(settings, keySelector, storeId);
        }

        /// <summary>
        /// This stub keeps no cache, so clearing does nothing and every clearCache argument in this
        /// class is ignored; nopCommerce's setting service caches settings and clears that cache
        /// after writes.
        /// </summary>
        public Task ClearCacheAsync() => Task.CompletedTask;

        public string GetSettingKey<TSettings, T>(TSettings settings, Expression<Func<TSettings, T>> keySelector) where TSettings : ISettings, new()
        {
            var member = (keySelector.Body as MemberExpression) ?? ((keySelector.Body as UnaryExpression)?.Operand as MemberExpression)
                         ?? throw new ArgumentException("The key selector must name a property", nameof(keySelector));
            return Normalize(typeof(TSettings).Name + "." + member.Member.Name);
        }
    }
}
