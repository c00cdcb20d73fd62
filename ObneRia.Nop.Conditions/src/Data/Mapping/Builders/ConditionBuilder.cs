/*
 * Maps the Condition table without adding column settings, leaving its columns to the base
 * builder's property-based mapping.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;


namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class ConditionBuilder : NopEntityBuilder<Condition>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
        }
    }
}
