/*
 * Maps CustomerOverride to SS_C_CustomerOverride keyed by Id. Each override points to one
 * Condition through ConditionId and is listed in that condition's CustomerOverrides, so deleting
 * the Condition deletes its customer overrides.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class CustomerOverrideMap : NopEntityTypeConfiguration<CustomerOverride>
    {
        public override void Configure(EntityTypeBuilder<CustomerOverride> builder)
        {
            builder.ToTable("SS_C_CustomerOverride");
            builder.HasKey(po => po.Id);

            builder.
                HasOne(po => po.ConditionEntity).
                WithMany(c => c.CustomerOverrides).
                HasForeignKey(po => po.ConditionId).
                OnDelete(DeleteBehavior.Cascade);

            this.PostConfigure(builder);
        }
    }
}
