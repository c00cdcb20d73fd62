/*
 * Maps ProductOverride to SS_C_ProductOverride keyed by Id. Each override points to one Condition
 * through ConditionId and is listed in that condition's ProductOverrides, so deleting the
 * Condition deletes its product overrides.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class ProductOverrideMap : NopEntityTypeConfiguration<ProductOverride>
    {
        public override void Configure(EntityTypeBuilder<ProductOverride> builder)
        {
            builder.ToTable("SS_C_ProductOverride");
            builder.HasKey(po => po.Id);

            builder.
                HasOne(po => po.ConditionEntity).
                WithMany(c => c.ProductOverrides).
                HasForeignKey(po => po.ConditionId).
                OnDelete(DeleteBehavior.Cascade);

            this.PostConfigure(builder);
        }
    }
}
