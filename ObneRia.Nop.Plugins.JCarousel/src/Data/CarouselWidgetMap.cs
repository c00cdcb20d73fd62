/*
 * Entity Framework mapping for CarouselWidget: stores rows in the JCarouselWidget table keyed by
 * Id and requires a carousel, zone and display order for each row.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data
{
    public class CarouselWidgetMap : EntityTypeConfiguration<CarouselWidget>
    {
        public CarouselWidgetMap()
        {
            this.ToTable("JCarouselWidget");
            this.HasKey(jc => jc.Id);

            // Deleting a carousel deletes its widget rows too; WithMany() has no argument because
            // Carousel has no collection back to them.
            this.HasRequired(cw => cw.JCarousel)
                .WithMany()
                .HasForeignKey(cw => cw.CarouselId)
                .WillCascadeOnDelete(true);

            this.Property(jc => jc.CarouselId).IsRequired();
            this.Property(jc => jc.WidgetZone).IsRequired();
            this.Property(jc => jc.DisplayOrder).IsRequired();
        }
    }
}
