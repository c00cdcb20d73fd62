/*
 * Maps menus to the SS_MM_Menu table keyed on Id; the link from a menu to its items is configured
 * on the menu item side.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;
using ObneRia.Nop.Plugins.MegaMenu.Domain;

namespace ObneRia.Nop.Plugins.MegaMenu.Infrastructure.Data.Mappings
{
    public class MenuMap : NopEntityTypeConfiguration<Menu>
    {
        public override void Configure(EntityTypeBuilder<Menu> builder)
        {
            builder.ToTable("SS_MM_Menu");
            builder.HasKey(x => x.Id);

            base.Configure(builder);
        }
    }
}
