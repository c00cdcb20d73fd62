/*
 * Configures how Carousel is stored: table SS_JC_JCarousel keyed by Id, with length limits on Name
 * (required) and Title.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Database
{
    public class JCarouselMap : NopEntityTypeConfiguration<Carousel>
    {
        public override void Configure(EntityTypeBuilder<Carousel> builder)
        {
            builder.ToTable("SS_JC_JCarousel");
            builder.HasKey(jc => jc.Id);

            builder.Property(jc => jc.Name).HasMaxLength(200).IsRequired();
            builder.Property(jc => jc.Title).HasMaxLength(250);

            // JCarouselEntitySettings gets no column, so its value is not saved or loaded through
            // this table.
            builder.Ignore(x => x.JCarouselEntitySettings);

            base.Configure(builder);
        }
    }
}
