/*
 * Maps ConditionStatement to SS_C_ConditionStatement keyed by Id and ties each statement to one
 * ConditionGroup through ConditionGroupId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class ConditionStatementMap : NopEntityTypeConfiguration<ConditionStatement>
    {
        public override void Configure(EntityTypeBuilder<ConditionStatement> builder)
        {
            builder.ToTable("SS_C_ConditionStatement");
            builder.HasKey(cs => cs.Id);

            // Cascade here chains with the group map's cascade: deleting a Condition removes its
            // groups, and removing a group removes its statements.
            builder.
                HasOne(cs => cs.ConditionGroupEntity).
                WithMany(cg => cg.ConditionStatements).
                HasForeignKey(cs => cs.ConditionGroupId).
                OnDelete(DeleteBehavior.Cascade);

            this.PostConfigure(builder);
        }
    }
}
