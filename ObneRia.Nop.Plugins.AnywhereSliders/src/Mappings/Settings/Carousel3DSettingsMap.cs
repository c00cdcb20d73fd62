/*
 * Configures how Entity Framework stores Carousel3DSettings: its own table, Id as the key, and
 * SliderId as a required foreign key to Slider, so a row needs an existing slider.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Settings
{
    public class Carousel3DSettingsMap : EntityTypeConfiguration<Carousel3DSettings>
    {
        public Carousel3DSettingsMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_Carousel3DSettings");
            this.HasKey(x => x.Id);
            // Removed with their slider.
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
        }
    }
}
