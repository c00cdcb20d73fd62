/*
 * Maps the ProductOverride table, linking each product override to a condition and storing its
 * state enum as an integer.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;


namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class ProductOverrideBuilder : NopEntityBuilder<ProductOverride>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Deleting a condition removes its product overrides through this cascading key.
            table
                .WithColumn(nameof(ProductOverride.ConditionId))
                    .AsInt32().ForeignKey<Condition>(onDelete: System.Data.Rule.Cascade)
                .WithColumn(nameof(ProductOverride.ProductState))
                    .AsInt32();
        }
    }
}
