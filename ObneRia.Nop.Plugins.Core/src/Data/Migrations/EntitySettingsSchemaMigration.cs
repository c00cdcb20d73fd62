/*
 * Creates or updates the single EntitySetting table on upgrade and deletes it on rollback; it has
 * no foreign keys, so no other table has to exist first.
 */
using Nop.Data;
using Nop.Data.Migrations;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.EntitySettings.Domain;

namespace ObneRia.Nop.Plugins.Core.Data.Migrations
{
    [NopMigration("2020/03/23 09:15:00:0000000", "norveRia EntitySettings base schema", MigrationProcessType.NoMatter)]
    public class EntitySettingsSchemaMigration : BasenorveRiaSchemaMigration
    {
        public EntitySettingsSchemaMigration(IMigrationManager migrationManager) : base(migrationManager)
        {
        }

        public override void Up()
        {
            CreateOrUpdateTableIfExist<EntitySetting>("SS_ES_EntitySetting");
        }

        public override void Down()
        {
            // Takes a list even for one table, the same shape the condition schema migration uses.
            DeleteTablesIfExist(new[]
            {
                "SS_ES_EntitySetting"
            });
        }
    }
}
