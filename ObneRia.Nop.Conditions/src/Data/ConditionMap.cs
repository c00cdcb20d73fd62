/*
 * Maps Condition to SS_C_Condition keyed by Id. It is the parent row that groups and both override
 * tables point to; those links are configured in their own maps.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class ConditionMap : NopEntityTypeConfiguration<Condition>
    {
        public override void Configure(EntityTypeBuilder<Condition> builder)
        {
            builder.ToTable("SS_C_Condition");
            builder.HasKey(c => c.Id);

            this.PostConfigure(builder);
        }
    }
}
