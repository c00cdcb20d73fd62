/*
 * Defines the EntityMapping table columns for nop's table builder. The two enum-typed properties
 * are declared as 32-bit integers, so each enum is stored as its number.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data.Mapping.Builders
{
    public class EntityMappingBuilder : NopEntityBuilder<EntityMapping>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn(nameof(EntityMapping.EntityType)).AsInt32()
               .WithColumn(nameof(EntityMapping.MappingType)).AsInt32();
        }
    }
}
