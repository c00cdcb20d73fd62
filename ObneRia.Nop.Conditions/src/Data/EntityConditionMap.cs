/*
 * Maps EntityCondition to SS_C_EntityCondition keyed by Id. No relationship is configured for it
 * here, so no foreign key or cascade delete links it to Condition.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions.Data
{
    public class EntityConditionMap : NopEntityTypeConfiguration<EntityCondition>
    {
        public override void Configure(EntityTypeBuilder<EntityCondition> builder)
        {
            builder.ToTable("SS_C_EntityCondition");
            builder.HasKey(x => x.Id);

            this.PostConfigure(builder);
        }
    }
}
