/*
 * Configures how Entity Framework Core stores EntityWidgetMapping: it goes in table
 * SS_MAP_EntityWidgetMapping, keyed on Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data
{
    public class EntityWidgetMappingMap : NopEntityTypeConfiguration<EntityWidgetMapping>
    {
        #region Methods

        public override void Configure(EntityTypeBuilder<EntityWidgetMapping> builder)
        {
            // This name has to match the one the context lists in GetTablesToDrop, or the drop
            // targets another table.
            builder.ToTable("SS_MAP_EntityWidgetMapping");
            builder.HasKey(x => x.Id);
            this.PostConfigure(builder);
        }

        #endregion
    }
}
