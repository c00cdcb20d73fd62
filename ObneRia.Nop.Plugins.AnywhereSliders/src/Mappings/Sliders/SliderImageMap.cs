/*
 * Maps slider images to their table, with each image belonging to one slider and carrying display
 * text, a link, alt text, visibility, order and a picture id.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders
{
    public class SliderImageMap : EntityTypeConfiguration<SliderImage>
    {
        public SliderImageMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_SliderImage");
            this.HasKey(x => x.Id);
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
            // Display text is capped at 400 characters, while Url and Alt use the provider's
            // maximum length; of these, only Url must be non-null.
            this.Property(x => x.DisplayText).HasMaxLength(400);
            this.Property(x => x.Url).IsRequired().IsMaxLength();
            this.Property(x => x.Alt).IsMaxLength();
            this.Property(x => x.Visible);
            this.Property(x => x.DisplayOrder);
            this.Property(x => x.PictureId).IsRequired();
            this.Property(x => x.SliderId).IsRequired();
        }
    }
}
