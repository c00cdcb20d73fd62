/*
 * Maps the CustomerOverride table, linking each override to a condition and storing its state enum
 * as an integer.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;


namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class CustomerOverrideBuilder : NopEntityBuilder<CustomerOverride>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Deleting a condition deletes its customer overrides through this cascading key.
            table
                .WithColumn(nameof(CustomerOverride.ConditionId))
                    .AsInt32().ForeignKey<Condition>(onDelete: System.Data.Rule.Cascade)
                .WithColumn(nameof(CustomerOverride.OverrideState))
                    .AsInt32();
        }
    }
}
