/*
 * Maps menu items to the SS_MM_MenuItem table keyed on Id, with each item linked to one menu
 * through MenuId, so deleting a menu deletes its items.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Plugins.MegaMenu.Domain;

namespace ObneRia.Nop.Plugins.MegaMenu.Infrastructure.Data.Mappings
{
    public class MenuItemMap : NopEntityTypeConfiguration<MenuItem>
    {
        public override void Configure(EntityTypeBuilder<MenuItem> builder)
        {
            builder.ToTable("SS_MM_MenuItem");
            builder.HasKey(x => x.Id);
            builder.HasOne(x => x.Menu)
                  .WithMany(x => x.Items)
                  .HasForeignKey(x => x.MenuId)
                  .OnDelete(DeleteBehavior.Cascade);

            // The base configuration runs last, after the table name, key and relation are already
            // set on the builder.
            base.Configure(builder);
        }
    }
}
