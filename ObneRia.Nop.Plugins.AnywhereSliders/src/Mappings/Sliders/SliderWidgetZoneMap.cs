/*
 * Maps where a slider is placed in a widget zone, with a display order for each placement; the
 * class name differs from the SliderWidget entity it configures.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders
{
    public class SliderWidgetZoneMap : EntityTypeConfiguration<SliderWidget>
    {
        public SliderWidgetZoneMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_SliderWidget");
            this.HasKey(x => x.Id);
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
            // The slider, the zone name and the order are all required, so a placement row cannot
            // leave any of them out.
            this.Property(x => x.SliderId).IsRequired();
            this.Property(x => x.WidgetZone).IsRequired();
            this.Property(x => x.DisplayOrder).IsRequired();
        }
    }
}
