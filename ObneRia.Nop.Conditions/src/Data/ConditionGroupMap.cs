/*
 * Maps ConditionGroup to the SS_C_ConditionGroup table keyed by Id. Each group belongs to one
 * Condition through ConditionId and appears in that condition's ConditionGroups, so deleting a
 * Condition also deletes its groups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class ConditionGroupMap : NopEntityTypeConfiguration<ConditionGroup>
    {
        public override void Configure(EntityTypeBuilder<ConditionGroup> builder)
        {
            builder.ToTable("SS_C_ConditionGroup");
            builder.HasKey(cg => cg.Id);

            builder.
                HasOne(cg => cg.ConditionEntity).
                WithMany(c => c.ConditionGroups).
                HasForeignKey(cg => cg.ConditionId).
                OnDelete(DeleteBehavior.Cascade);

            // Runs after this map's own rules, so the base class's post-configuration step sees
            // the table, key and relationship.
            this.PostConfigure(builder);
        }
    }
}
