/*
 * Defines the Entity Framework context for the plugin's SEOTemplate table, supplying the base
 * context with the table name, the mapping and a null database initializer.
 */
using System.Collections.Generic;
using System.Data.Entity;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.EFMapping;

namespace ObneRia.Nop.Plugins.SmartSEO.Database
{
    public class NopSmartSEOObjectContext : BasenorveRiaObjectContext
    {
        public NopSmartSEOObjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        public DbSet<SEOTemplate> SEOTemplates { get; set; }

        protected override List<string> GetTablesToDrop()
        {
            // The only table listed here is "SEOTemplate", the name SEOTemplateMap maps the entity
            // to.
            return new List<string>
                       {
                           "SEOTemplate"
                       };
        }

        protected override void AddEntityFrameworkMappings(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.Add(new SEOTemplateMap());
        }

        protected override void SetDatabaseInitializerToNull()
        {
            // A null initializer stops Entity Framework from creating or changing the schema for
            // this context.
            System.Data.Entity.Database.SetInitializer<NopSmartSEOObjectContext>(null);
        }
    }
}
