using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace ObneRia.Nop.Framework.Data
{
    /// <summary>
    /// An EF6 context of a plugin's own tables: the plugin's mappings make its model, its tables
    /// are made on install and the tables it names dropped on uninstall.
    /// </summary>
    public abstract class BasenorveRiaObjectContext : DbContext
    {
        protected BasenorveRiaObjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            AddEntityFrameworkMappings(modelBuilder);

            base.OnModelCreating(modelBuilder);
        }

        protected abstract void AddEntityFrameworkMappings(DbModelBuilder modelBuilder);

        protected abstract List<string> GetTablesToDrop();

        /// <summary>
        /// The plugin's tables are made by Install, not by an initializer of EF6.
        /// </summary>
        protected virtual void SetDatabaseInitializerToNull()
        {
        }

        public void Install()
        {
            SetDatabaseInitializerToNull();

            var script = ((IObjectContextAdapter)this).ObjectContext.CreateDatabaseScript();
            Database.ExecuteSqlCommand(script);
            SaveChanges();
        }

        public void Uninstall()
        {
            foreach (var table in GetTablesToDrop())
            {
                Database.ExecuteSqlCommand("DROP TABLE [" + table + "]");
            }
        }
    }
}
