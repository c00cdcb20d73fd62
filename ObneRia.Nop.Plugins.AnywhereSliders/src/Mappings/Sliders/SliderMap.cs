/*
 * Maps the Slider root entity, which the other slider tables reference by SliderId and whose
 * deletion cascades to them.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders
{
    public class SliderMap : EntityTypeConfiguration<Slider>
    {
        public SliderMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_Slider");
            this.HasKey(x => x.Id);
            // SystemName must be present and at most 400 characters long.
            this.Property(x => x.SystemName).IsRequired().HasMaxLength(400);
            this.Property(x => x.SliderType).IsRequired();
        }
    }
}
