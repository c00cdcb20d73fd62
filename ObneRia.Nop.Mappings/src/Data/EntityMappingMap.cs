/*
 * Configures how Entity Framework Core stores EntityMapping: it goes in table
 * SS_MAP_EntityMapping, keyed on Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data
{
    public class EntityMappingMap : NopEntityTypeConfiguration<EntityMapping>
    {
        #region Methods

        public override void Configure(EntityTypeBuilder<EntityMapping> builder)
        {
            builder.ToTable("SS_MAP_EntityMapping");
            builder.HasKey(x => x.Id);
            // PostConfigure is called last, after the table name and key are set on the builder.
            this.PostConfigure(builder);
        }

        #endregion
    }
}
