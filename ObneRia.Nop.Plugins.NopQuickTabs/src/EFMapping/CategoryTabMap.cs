/*
 * Configures Entity Framework to store CategoryTab rows in their own table keyed by Id, with each
 * row linked to exactly one Tab.
 */
using System.ComponentModel.DataAnnotations.Schema;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.EFMapping
{
    public class CategoryTabMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CategoryTab>
    {
        public CategoryTabMap()
        {
            this.ToTable("SS_NopQuickTabs_CategoryTab");

            //Primary key
            this.HasKey(p => p.Id);
            // The link is required, so TabId cannot be null; each Tab reaches its rows through
            // CategoryTabs.
            this.HasRequired(ct => ct.Tab).WithMany(tab => tab.CategoryTabs).HasForeignKey(pt => pt.TabId);
        }
    }
}
