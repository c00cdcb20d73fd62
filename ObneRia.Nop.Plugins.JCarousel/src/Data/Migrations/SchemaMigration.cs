/*
 * Creates the carousel table as "SS_JC_JCarousel" on upgrade, or updates it if it already exists,
 * and drops it on rollback. The name matches the one in NameCompatability.
 */
using Nop.Data.Migrations;

using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data.Migrations
{
    [NopMigration("2020/03/28 09:00:00:0000000", "JCarousel base schema", MigrationProcessType.NoMatter)]
    public class SchemaMigration : BasenorveRiaSchemaMigration
    {
        public SchemaMigration(IMigrationManager migrationManager)
            : base(migrationManager)
        {
        }

        public override void Up()
        {
            this.CreateOrUpdateTableIfExist<Carousel>("SS_JC_JCarousel");
        }

        public override void Down()
        {
            DeleteTablesIfExist(new[] { "SS_JC_JCarousel" });
        }
    }
}
