/*
 * Maps the ConditionStatement table: each statement hangs off a condition group, and its two enum
 * fields are stored as integers.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data.Mapping.Builders
{
    public class ConditionStatementBuilder : NopEntityBuilder<ConditionStatement>
    {
        #region Methods

        /// <summary>
        /// Apply entity configuration
        /// </summary>
        /// <param name="table">Create table expression builder</param>
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // Cascade delete makes removing a group drop its statements; since groups cascade from
            // conditions, deleting a condition clears both levels.
            table
                .WithColumn(nameof(ConditionStatement.ConditionGroupId))
                    .AsInt32().ForeignKey<ConditionGroup>(onDelete: System.Data.Rule.Cascade)
                .WithColumn(nameof(ConditionStatement.ConditionType))
                    .AsInt32()
                .WithColumn(nameof(ConditionStatement.OperatorType))
                    .AsInt32();
        }

        #endregion
    }
}
