using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Reflection;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Framework.Data
{
    /// <summary>
    /// An EF6 context of a plugin's own tables: the plugin's mappings make its model, its tables
    /// are made on install and the tables it names dropped on uninstall, where the host has its
    /// database; where it has none, the uninstall deletes the rows of those tables from the host's
    /// repositories.
    /// </summary>
    public abstract class BasenorveRiaObjectContext : DbContext
    {
        private readonly string _nameOrConnectionString;

        protected BasenorveRiaObjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            _nameOrConnectionString = nameOrConnectionString;
        }

        /// <summary>
        /// Whether the host has the context's database: one of the application's connection strings
        /// (by name or value). The stand-in host has none; its rows are kept in memory.
        /// </summary>
        public bool HostHasDatabase
        {
            get
            {
                return ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>()
                    .Any(c => c.Name == _nameOrConnectionString || c.ConnectionString == _nameOrConnectionString);
            }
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
            if (!HostHasDatabase)
            {
                return;
            }

            SetDatabaseInitializerToNull();

            var script = ((IObjectContextAdapter)this).ObjectContext.CreateDatabaseScript();
            Database.ExecuteSqlCommand(script);
            SaveChanges();
        }

        public void Uninstall()
        {
            if (!HostHasDatabase)
            {
                DeleteRowsOfTablesToDrop();
                return;
            }

            foreach (var table in GetTablesToDrop())
            {
                Database.ExecuteSqlCommand("DROP TABLE [" + table + "]");
            }
        }

        /// <summary>
        /// Deletes the rows of the entities that the mappings put into the tables to drop (the model
        /// is made from the mappings without a connection).
        /// </summary>
        private void DeleteRowsOfTablesToDrop()
        {
            var modelBuilder = new DbModelBuilder();
            AddEntityFrameworkMappings(modelBuilder);
            var mapping = modelBuilder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).ConceptualToStoreMapping;
            var tables = GetTablesToDrop();
            foreach (var typeMapping in mapping.EntitySetMappings.SelectMany(s => s.EntityTypeMappings)
                .Where(m => m.Fragments.Any(f => tables.Contains(f.StoreEntitySet.Table))))
            {
                var entityType = (Type)typeMapping.EntityType.MetadataProperties.Single(p => p.Name.EndsWith(":ClrType")).Value;
                typeof(BasenorveRiaObjectContext).GetMethod("DeleteRows", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(entityType).Invoke(null, null);
            }
        }

        private static void DeleteRows<TEntity>() where TEntity : BaseEntity
        {
            var repository = EngineContext.Current.Resolve<IRepository<TEntity>>();
            foreach (var entity in repository.Table.ToList())
            {
                repository.Delete(entity);
            }
        }
    }
}
