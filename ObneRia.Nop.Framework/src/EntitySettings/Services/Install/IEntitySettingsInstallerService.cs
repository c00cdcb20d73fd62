using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.EntitySettings.Services.Install
{
    public interface IEntitySettingsInstallerService
    {
        /// <summary>
        /// Gives each entity without settings of its own the store's settings of the type.
        /// </summary>
        Task InstallDefaultSettingsForEntitiesAsync<TSettings, TEntity>(IList<TEntity> entities, EntityType entityType)
            where TSettings : ISettings, new()
            where TEntity : BaseEntity;

        Task UnInstallEntitySettingsForEntityAsync(EntityType entityType);
    }
}
