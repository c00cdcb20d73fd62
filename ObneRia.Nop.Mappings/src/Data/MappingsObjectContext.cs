using System.Collections.Generic;

using Microsoft.EntityFrameworkCore;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data
{
    /// <summary>
    /// Data context for the two mapping records. Its model holds only the configurations applied in
    /// AddEntityFrameworkMappings.
    /// </summary>
    public class MappingsObjectContext : BasenorveRiaObjectContext
    {
        #region Ctor

        public MappingsObjectContext(DbContextOptions<MappingsObjectContext> options)
            : base((DbContextOptions)options)
        {
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Further configuration the model
        /// </summary>
        /// <param name="modelBuilder">The builder being used to construct the model for this context</param>
        public override void AddEntityFrameworkMappings(ModelBuilder modelBuilder)
        {
            // Each map class added here needs its table listed in GetTablesToDrop too.
            modelBuilder.ApplyConfiguration(new EntityMappingMap());
            modelBuilder.ApplyConfiguration(new EntityWidgetMappingMap());
        }

        #endregion

        #region Properties

        public DbSet<EntityMapping> EntityMapping { get; set; }
        public DbSet<EntityWidgetMapping> EntityWidgetMapping { get; set; }


        #endregion

        #region Methods

        /// <summary>
        /// Get required table names to drop it
        /// </summary>
        /// <returns>Table names</returns>
        protected override List<string> GetTablesToDrop()
        {
            // Names must equal the ToTable values in EntityMappingMap and EntityWidgetMappingMap.
            // A table missing here is left in place when the plugin is uninstalled.
            return new List<string>
            {
                "SS_MAP_EntityMapping",
                "SS_MAP_EntityWidgetMapping"
            };
        }

        #endregion
    }
}
