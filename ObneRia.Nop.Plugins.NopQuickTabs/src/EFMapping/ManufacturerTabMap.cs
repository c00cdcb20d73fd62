/*
 * Maps ManufacturerTab to its own Entity Framework table keyed by Id, tying every row to a single
 * Tab.
 */
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.EFMapping
{
    public class ManufacturerTabMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ManufacturerTab>
    {
        public ManufacturerTabMap()
        {
            this.ToTable("SS_NopQuickTabs_ManufacturerTab");

            //Primary key
            this.HasKey(p => p.Id);

            // TabId is a required foreign key, and Tab.ManufacturerTabs is its inverse collection.
            this.HasRequired(mt => mt.Tab).WithMany(tab => tab.ManufacturerTabs).HasForeignKey(pt => pt.TabId);
        }
    }
}
