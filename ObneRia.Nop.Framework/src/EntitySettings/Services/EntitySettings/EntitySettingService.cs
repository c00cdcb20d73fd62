/*
 * Keeps per-entity values of a settings class as string rows and reads them back over the store's
 * values. Every operation selects rows through GetRows by entity type, entity id and type-name
 * prefix, and only properties accepted by GetProperties are written or read. Saving inserts
 * missing rows and updates changed ones, loading starts from the store's settings and overlays
 * each row found.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.EntitySettings.Domain;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.EntitySettings.Services.EntitySettings
{
    /// <summary>
    /// Each property of a settings object is a row keyed "{settings type}.{property}" for the entity.
    /// </summary>
    public class EntitySettingService : IEntitySettingService
    {
        private readonly IRepository<EntitySetting> _entitySettingRepository;
        private readonly ISettingService _settingService;
        private readonly IStoreContext _storeContext;

        public EntitySettingService(IRepository<EntitySetting> entitySettingRepository, ISettingService settingService, IStoreContext storeContext)
        {
            _entitySettingRepository = entitySettingRepository;
            _settingService = settingService;
            _storeContext = storeContext;
        }

        /// <summary>
        /// Only public instance properties that can be both read and written, and whose type
        /// converter can convert from a string, are kept, so every stored value can be parsed back.
        /// </summary>
        private static PropertyInfo[] GetProperties<T>()
        {
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && TypeDescriptor.GetConverter(p.PropertyType).CanConvertFrom(typeof(string)))
                .ToArray();
        }

        private IQueryable<EntitySetting> GetRows<T>(EntityType entityType, int entityId)
        {
            // The dot in the prefix keeps other types apart: the prefix "CarouselSettings." does
            // not match the key "CarouselSettingsExtra.Speed".
            var prefix = typeof(T).Name + ".";
            return _entitySettingRepository.Table.Where(x => x.EntityType == entityType && x.EntityId == entityId && x.Key.StartsWith(prefix));
        }

        public async Task SaveSettingsAsync<T>(T settings, EntityType entityType, int entityId) where T : ISettings, new()
        {
            // The type's rows for the entity are loaded once and matched by key in memory for each
            // property.
            var rows = GetRows<T>(entityType, entityId).ToList();

            foreach (var property in GetProperties<T>())
            {
                var key = typeof(T).Name + "." + property.Name;
                // A null property value is stored as an empty string.
                var value = CommonHelper.ConvertToString(property.GetValue(settings)) ?? string.Empty;
                var row = rows.FirstOrDefault(x => x.Key == key);

                if (row == null)
                {
                    await _entitySettingRepository.InsertAsync(new EntitySetting { EntityType = entityType, EntityId = entityId, Key = key, Value = value });
                }
                else if (row.Value != value)
                {
                    row.Value = value;
                    await _entitySettingRepository.UpdateAsync(row);
                }
            }
        }

        public async Task DeleteSettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new()
        {
            // Only this settings type's rows of this entity are deleted; rows of other types stay.
            await _entitySettingRepository.DeleteAsync(GetRows<T>(entityType, entityId).ToList());
        }

        public async Task<T> LoadEntitySettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new()
        {
            // Starting from the current store's settings means a property without a row keeps the
            // store's value.
            var settings = await _settingService.LoadSettingAsync<T>((await _storeContext.GetCurrentStoreAsync()).Id);
            var rows = GetRows<T>(entityType, entityId).ToList();

            foreach (var property in GetProperties<T>())
            {
                var row = rows.FirstOrDefault(x => x.Key == typeof(T).Name + "." + property.Name);

                if (row != null)
                {
                    // The stored string is converted to the property's type before it is set.
                    property.SetValue(settings, CommonHelper.To(row.Value, property.PropertyType));
                }
            }

            return settings;
        }

        public Task<bool> HasEntitySettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new()
        {
            // The query runs synchronously and is wrapped in a completed task; it is true once any
            // row of the type exists for the entity, even when some properties have none.
            return Task.FromResult(GetRows<T>(entityType, entityId).Any());
        }
    }
}
