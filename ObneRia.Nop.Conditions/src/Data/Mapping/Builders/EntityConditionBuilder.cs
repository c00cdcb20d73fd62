/*
 * Maps the EntityCondition table, which links a condition to an entity identified by type and id,
 * storing the type enum as an integer.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;


namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class EntityConditionBuilder : NopEntityBuilder<EntityCondition>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Cascade: a deleted condition takes its entity links with it.
            table
                .WithColumn(nameof(EntityCondition.ConditionId))
                    .AsInt32().ForeignKey<Condition>(onDelete: System.Data.Rule.Cascade)
                .WithColumn(nameof(EntityCondition.EntityType))
                    .AsInt32();
        }
    }
}
