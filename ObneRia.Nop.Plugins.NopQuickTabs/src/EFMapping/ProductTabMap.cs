/*
 * Maps ProductTab to its own Entity Framework table keyed by Id, each row belonging to one Tab.
 */
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.EFMapping
{
    public class ProductTabMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProductTab>
    {
        public ProductTabMap()
        {
            this.ToTable("SS_NopQuickTabs_ProductTab");

            //Primary key
            this.HasKey(p => p.Id);

            // The relationship is required, with TabId as its key and Tab.ProductTabs as the
            // inverse collection.
            this.HasRequired(pt => pt.Tab).WithMany(tab => tab.ProductTabs).HasForeignKey(pt => pt.TabId);
        }
    }
}
