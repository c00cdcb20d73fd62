/*
 * Entity Framework mapping for Carousel onto the JCarousel table. Only Name, Title and
 * DataSourceType get explicit rules; the rest are listed so each becomes a column under the
 * default conventions, with nullability following the property type.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data
{
    public class JCarouselMap : EntityTypeConfiguration<Carousel>
    {
        public JCarouselMap()
        {
            this.ToTable("JCarousel");
            this.HasKey(jc => jc.Id);

            // Name must be present and at most 200 characters; longer values fail on save.
            this.Property(jc => jc.Name).HasMaxLength(200).IsRequired();
            // Title is optional with a 250 character limit.
            this.Property(jc => jc.Title).HasMaxLength(250);
            this.Property(jc => jc.CarouselOrientation);
            this.Property(jc => jc.RightToLeft);
            this.Property(jc => jc.StartIndex);
            this.Property(jc => jc.ScrollItems);
            this.Property(jc => jc.Easing);
            this.Property(jc => jc.Autoscroll);
            this.Property(jc => jc.WrapItems);
            this.Property(jc => jc.AnimationSpeed);
            // DataSourceType is the only display or behaviour column marked required.
            this.Property(jc => jc.DataSourceType).IsRequired();
            this.Property(jc => jc.Skin);
            this.Property(jc => jc.NumberOfItems);
            this.Property(jc => jc.ImageSize);
            this.Property(jc => jc.ShowTitle);
            this.Property(jc => jc.ShowItemsName);
            this.Property(jc => jc.ShowProdictsOldPrice);
            this.Property(jc => jc.ShowProdictsPrice);
            this.Property(jc => jc.ShowShortDescription);
            this.Property(jc => jc.ShowDetailsButton);
        }
    }
}
