/*
 * Defines the EntityWidgetMapping table for nop's table builder. The enum-typed EntityType column
 * is declared as a 32-bit integer, so it holds the enum's number.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data.Mapping.Builders
{
    public class EntityWidgetMappingBuilder : NopEntityBuilder<EntityWidgetMapping>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(EntityWidgetMapping.EntityType)).AsInt32();
        }
    }
}
