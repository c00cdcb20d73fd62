using System.Threading.Tasks;
using Nop.Core.Configuration;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.EntitySettings.Services.EntitySettings
{
    public interface IEntitySettingService
    {
        Task SaveSettingsAsync<T>(T settings, EntityType entityType, int entityId) where T : ISettings, new();

        Task DeleteSettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new();

        /// <summary>
        /// The store's settings of the type, with the entity's own values over them.
        /// </summary>
        Task<T> LoadEntitySettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new();

        Task<bool> HasEntitySettingsAsync<T>(EntityType entityType, int entityId) where T : ISettings, new();
    }
}
