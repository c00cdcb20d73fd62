/*
 * Database migration for the mapping tables. Up builds the entity-mapping and
 * entity-widget-mapping tables from their domain types through a base-class helper, and Down
 * removes both by name.
 */
using FluentMigrator;
using Nop.Data.Migrations;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Plugins.Core.Data.Migrations
{
    [NopMigration("2020/03/22 09:30:00:0000000", "norveRia Mappings base schema", MigrationProcessType.NoMatter)]
    public class MappingSchemaMigration : BasenorveRiaSchemaMigration
    {
        public MappingSchemaMigration(IMigrationManager migrationManager)
            : base(migrationManager)
        {
        }


        public override void Up()
        {
            this.CreateOrUpdateTableIfExist<EntityMapping>("SS_MAP_EntityMapping");
            this.CreateOrUpdateTableIfExist<EntityWidgetMapping>("SS_MAP_EntityWidgetMapping");
        }

        public override void Down()
        {
            // These names must match the ones given in Up so that a rollback removes exactly the
            // tables Up made.
            this.DeleteTablesIfExist(new string[] { "SS_MAP_EntityMapping", "SS_MAP_EntityWidgetMapping" });
        }
    }
}
