/*
 * Maps links between a slider and a category id to their own table, with one row for each pairing.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders
{
    public class SliderCategoryMap : EntityTypeConfiguration<SliderCategory>
    {
        public SliderCategoryMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_SliderCategory");
            this.HasKey(x => x.Id);
            // There is no inverse collection on Slider, and cascade delete removes these links
            // together with their slider.
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
            this.Property(x => x.SliderId).IsRequired();
            this.Property(x => x.CategoryId).IsRequired();
        }
    }
}
