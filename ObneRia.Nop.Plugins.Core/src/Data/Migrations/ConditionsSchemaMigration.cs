/*
 * Creates or updates six condition tables in dependency order and drops them again on rollback.
 * The Condition table is created first and gets no foreign key, because four of the others point
 * at its Id. ConditionStatement points at ConditionGroup, so ConditionGroup must exist before it.
 * Each later call passes a ForeignKeyInfo that describes one link, together with two other
 * constraint names for that same column. Down reverses the order so that each child table is
 * dropped before the table it references.
 */
using System.Collections.Generic;
using Nop.Data;
using Nop.Data.Migrations;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Plugins.Core.Data.Migrations
{
    /// <summary>
    /// The timestamp string is the migration's version key, and NoMatter lets the runner apply it
    /// whichever migration process type is active.
    /// </summary>
    [NopMigration("2020/03/24 09:00:00:0000000", "norveRia Conditions base schema", MigrationProcessType.NoMatter)]
    public class ConditionsSchemaMigration : BasenorveRiaSchemaMigration
    {
        public ConditionsSchemaMigration(IMigrationManager migrationManager) : base(migrationManager)
        {
        }

        public override void Up()
        {
            CreateOrUpdateTableIfExist<Condition>("SS_C_Condition");
            // Every ConditionGroup.ConditionId has to match an existing SS_C_Condition.Id row.
            CreateOrUpdateTableIfExist<ConditionGroup>("SS_C_ConditionGroup", new ForeignKeyInfo
            {
                FromTable = "SS_C_ConditionGroup",
                ForeignColumn = "ConditionId",
                ToTable = "SS_C_Condition",
                PrimaryColumn = "Id",
                OldForeignKeyNames = new List<string> { "ConditionGroup_ConditionEntity", "FK_SS_C_ConditionGroup_SS_C_Condition_ConditionId" }
            });

            // This link sits one level down: each statement belongs to a group, and each group in
            // turn belongs to a condition.
            CreateOrUpdateTableIfExist<ConditionStatement>("SS_C_ConditionStatement", new ForeignKeyInfo
            {
                FromTable = "SS_C_ConditionStatement",
                ForeignColumn = "ConditionGroupId",
                ToTable = "SS_C_ConditionGroup",
                PrimaryColumn = "Id",
                OldForeignKeyNames = new List<string> { "ConditionStatement_ConditionGroupEntity", "FK_SS_C_ConditionStatement_SS_C_ConditionGroup_ConditionGroupId" }
            });

            CreateOrUpdateTableIfExist<EntityCondition>("SS_C_EntityCondition", new ForeignKeyInfo
            {
                FromTable = "SS_C_EntityCondition",
                ForeignColumn = "ConditionId",
                ToTable = "SS_C_Condition",
                PrimaryColumn = "Id",
                OldForeignKeyNames = new List<string> { "EntityCondition_ConditionEntity", "FK_SS_C_EntityCondition_SS_C_Condition_ConditionId" }
            });

            //overrides
            CreateOrUpdateTableIfExist<ProductOverride>("SS_C_ProductOverride", new ForeignKeyInfo
            {
                FromTable = "SS_C_ProductOverride",
                ForeignColumn = "ConditionId",
                ToTable = "SS_C_Condition",
                PrimaryColumn = "Id",
                OldForeignKeyNames = new List<string> { "ProductOverride_ConditionEntity", "FK_SS_C_ProductOverride_SS_C_Condition_ConditionId" }
            });

            // Uses the same link shape as ProductOverride; a new table that references Condition
            // must also be added to Down, ahead of SS_C_Condition.
            CreateOrUpdateTableIfExist<CustomerOverride>("SS_C_CustomerOverride", new ForeignKeyInfo
            {
                FromTable = "SS_C_CustomerOverride",
                ForeignColumn = "ConditionId",
                ToTable = "SS_C_Condition",
                PrimaryColumn = "Id",
                OldForeignKeyNames = new List<string> { "CustomerOverride_ConditionEntity", "FK_SS_C_CustomerOverride_SS_C_Condition_ConditionId" }
            });
        }

        public override void Down()
        {
            // Children are listed first and SS_C_Condition last; moving a parent earlier would try
            // to drop a table that another table still references.
            DeleteTablesIfExist(new[]
            {
                "SS_C_CustomerOverride",
                "SS_C_ProductOverride",
                "SS_C_EntityCondition",
                "SS_C_ConditionStatement",
                "SS_C_ConditionGroup",
                "SS_C_Condition"
            });
        }
    }
}
