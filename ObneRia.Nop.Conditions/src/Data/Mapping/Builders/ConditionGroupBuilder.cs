/*
 * Maps the ConditionGroup table, tying each group to its condition.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class ConditionGroupBuilder : NopEntityBuilder<ConditionGroup>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Cascade delete: removing a condition also removes its groups in the database.
            table
                .WithColumn(nameof(ConditionGroup.ConditionId))
                    .AsInt32().ForeignKey<Condition>(onDelete: System.Data.Rule.Cascade);
        }
    }
}
