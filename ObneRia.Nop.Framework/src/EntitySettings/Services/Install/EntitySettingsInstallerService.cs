/*
 * Seeds entity-setting rows when a plugin installs and removes them on uninstall. Seeding goes
 * through IEntitySettingService for each entity, while removal deletes straight from the
 * repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Data;
using ObneRia.Nop.EntitySettings.Domain;
using ObneRia.Nop.EntitySettings.Services.EntitySettings;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.EntitySettings.Services.Install
{
    public class EntitySettingsInstallerService : IEntitySettingsInstallerService
    {
        private readonly IEntitySettingService _entitySettingService;
        private readonly IRepository<EntitySetting> _entitySettingRepository;

        public EntitySettingsInstallerService(IEntitySettingService entitySettingService, IRepository<EntitySetting> entitySettingRepository)
        {
            _entitySettingService = entitySettingService;
            _entitySettingRepository = entitySettingRepository;
        }

        public async Task InstallDefaultSettingsForEntitiesAsync<TSettings, TEntity>(IList<TEntity> entities, EntityType entityType)
            where TSettings : ISettings, new()
            where TEntity : BaseEntity
        {
            foreach (var entity in entities)
            {
                // An entity with any row of this settings type is skipped, so installing again
                // keeps its saved values; example: of entities 5 and 7, where 7 already has rows,
                // only 5 is seeded.
                if (!await _entitySettingService.HasEntitySettingsAsync<TSettings>(entityType, entity.Id))
                {
                    // With no rows yet, loading returns the current store's settings unchanged,
                    // and saving them writes one row per property.
                    var settings = await _entitySettingService.LoadEntitySettingsAsync<TSettings>(entityType, entity.Id);
                    await _entitySettingService.SaveSettingsAsync(settings, entityType, entity.Id);
                }
            }
        }

        public async Task UnInstallEntitySettingsForEntityAsync(EntityType entityType)
        {
            // Removes every row of the entity type, whatever its settings type or entity id.
            await _entitySettingRepository.DeleteAsync(x => x.EntityType == entityType);
        }
    }
}
