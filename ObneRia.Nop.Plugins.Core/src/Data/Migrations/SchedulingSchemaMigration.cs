/*
 * Database migration for scheduling. Up builds the schedule table from the Schedule domain type,
 * and Down removes it by the same table name.
 */
using FluentMigrator;
using Nop.Data.Migrations;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Scheduling.Domain;

namespace ObneRia.Nop.Plugins.Core.Data.Migrations
{
    [NopMigration("2020/03/21 10:00:00:0000000", "norveRia Scheduling base schema", MigrationProcessType.NoMatter)]
    public class SchedulingSchemaMigration : BasenorveRiaSchemaMigration
    {
        public SchedulingSchemaMigration(IMigrationManager migrationManager)
            : base(migrationManager)
        {
        }


        public override void Up()
        {
            // The table name here and the one in Down must stay identical, or a rollback leaves
            // this table behind.
            this.CreateOrUpdateTableIfExist<Schedule>("SS_S_Schedule");
        }

        public override void Down()
        {
            this.DeleteTablesIfExist(new string[] { "SS_S_Schedule" });
        }
    }
}
