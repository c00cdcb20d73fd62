/*
 * Maps NivoSettings rows to their own table through Entity Framework Code First, tying each row to
 * one Slider.
 */
using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Settings
{
    public class NivoSettingsMap : EntityTypeConfiguration<NivoSettings>
    {
        public NivoSettingsMap()
        {
            //Table & Column Mappings
            this.ToTable("Nop_norveRia_AnywhereSliders_NivoSettings");
            this.HasKey(x => x.Id);
            // This is a required foreign key with cascade, so deleting a Slider also deletes its
            // settings rows.
            this.HasRequired(x => x.Slider)
                .WithMany()
                .HasForeignKey(x => x.SliderId)
                .WillCascadeOnDelete(true);
        }
    }
}
