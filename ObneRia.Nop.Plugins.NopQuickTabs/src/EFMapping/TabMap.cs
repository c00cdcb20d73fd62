/*
 * Configures the Tab table, with Id as its key and length rules on its text columns.
 */
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.EFMapping
{
    public class TabMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Tab>
    {
        public TabMap()
        {
            // nameof yields "Tab", so renaming the class also renames the table.
            this.ToTable(nameof(Tab));

            //Primary key
            this.HasKey(tab => tab.Id);

            // SystemName is non-null and capped at 400 characters, DisplayName has the same cap
            // but may be null, and Description takes the database's maximum length.
            this.Property(tab => tab.SystemName).IsRequired().HasMaxLength(400);
            this.Property(tab => tab.DisplayName).HasMaxLength(400);
            this.Property(tab => tab.Description).IsMaxLength();
        }
    }
}
