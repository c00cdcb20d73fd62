/*
 * Maps CarouselSettings for Entity Framework to its own table keyed by Id, with SliderId as a
 * required foreign key to Slider. WithMany() adds no collection property on Slider.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Settings
{
    public class CarouselSettingsMap : EntityTypeConfiguration<CarouselSettings>
    {
        public CarouselSettingsMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_CarouselSettings");
            this.HasKey(x => x.Id);
            // Removed with their slider.
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
        }
    }
}
