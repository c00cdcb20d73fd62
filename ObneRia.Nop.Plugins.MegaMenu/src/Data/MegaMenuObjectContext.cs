/*
 * Entity Framework Core context for the mega menu plugin: it hands its options to the base
 * context, registers the menu and menu item mappings on the model, and names the plugin's two
 * tables for dropping.
 */
using Microsoft.EntityFrameworkCore;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Plugins.MegaMenu.Domain;
using ObneRia.Nop.Plugins.MegaMenu.Infrastructure.Data.Mappings;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.MegaMenu.Data
{
    public class MegaMenuObjectContext : BasenorveRiaObjectContext
    {
        public MegaMenuObjectContext(DbContextOptions<MegaMenuObjectContext> options)
            : base(options)
        {
        }

        public override void AddEntityFrameworkMappings(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new MenuMap());
            modelBuilder.ApplyConfiguration(new MenuItemMap());
        }

        protected override List<string> GetTablesToDrop()
        {
            // The item table is listed before the menu table because item rows reference menus
            // through MenuId; dropping in list order removes the dependent table first.
            return new List<string>()
            {
                "SS_MM_MenuItem",
                "SS_MM_Menu",
            };
        }
    }
}
