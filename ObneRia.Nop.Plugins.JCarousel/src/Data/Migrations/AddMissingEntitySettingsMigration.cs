/*
 * Backfills per-carousel entity settings. On upgrade it loads every existing carousel and installs
 * default JCarouselEntitySettings for each one under the plugin's entity type; on rollback it
 * removes all entity settings of that type. Its version timestamp is fifteen minutes after
 * SchemaMigration's, so the carousel table already exists when this migration reads from it.
 */
using Nop.Core.Infrastructure;
using Nop.Data.Migrations;

using ObneRia.Nop.EntitySettings.Services.Install;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;
using ObneRia.Nop.Plugins.JCarousel.Services;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data.Migrations
{
    [NopMigration("2020/03/28 09:15:00:0000000", "JCarousel missing entity settings schema", MigrationProcessType.NoMatter)]
    public class AddMissingEntitySettingsMigration : BasenorveRiaSchemaMigration
    {
        protected IEntitySettingsInstallerService _entitySettingsInstallerService;

        public AddMissingEntitySettingsMigration(IMigrationManager migrationManager, IEntitySettingsInstallerService entitySettingsInstallerService)
            : base(migrationManager)
        {
            this._entitySettingsInstallerService = entitySettingsInstallerService;
        }

        public override void Down()
        {
            this._entitySettingsInstallerService.UnInstallEntitySettingsForEntityAsync(Plugin.EntityType).Wait();
        }

        public override void Up()
        {
            // The carousel service is resolved from the engine at run time, and the async call is
            // blocked on because Up has to return synchronously; with no carousels the install
            // step below is skipped entirely.
            var carousels = EngineContext.Current.Resolve<IJCarouselService>().GetAllCarouselsAsync().Result;
            if (carousels.Count > 0)
            {
                this._entitySettingsInstallerService.InstallDefaultSettingsForEntitiesAsync<JCarouselEntitySettings, Carousel>(carousels, 
                    Plugin.EntityType).Wait();
            }
        }
    }
}
