/*
 * Entity Framework context for the plugin's own tables. It exposes Tab and ProductTab sets and
 * registers the mappings for all four tab entities. It also names the tables to drop and turns off
 * automatic database initialization.
 */
using System.Collections.Generic;
using System.Data.Entity;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Plugins.NopQuickTabs.EFMapping;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Database
{
	public class NopQuickTabsObjectContext : BasenorveRiaObjectContext
	{
		#region Ctor

		public NopQuickTabsObjectContext(string nameOrConnectionString)
			: base(nameOrConnectionString) { }
		#endregion

		public DbSet<Tab> Tabs { get; set; }

		public DbSet<ProductTab> ProductTabs { get; set; }

		/// <summary>
		/// Category and manufacturer links are mapped even though they have no DbSet property, so
		/// repositories can still reach them.
		/// </summary>
		protected override void AddEntityFrameworkMappings(DbModelBuilder modelBuilder)
		{
			modelBuilder.Configurations.Add(new TabMap());

			modelBuilder.Configurations.Add(new ProductTabMap());
			modelBuilder.Configurations.Add(new CategoryTabMap());
			modelBuilder.Configurations.Add(new ManufacturerTabMap());
		}

		/// <summary>
		/// The link tables come before Tab so they are dropped before the Tab table they point to.
		/// </summary>
		protected override List<string> GetTablesToDrop()
		{
			var tablesToDrop = new List<string>();
			tablesToDrop.Add("SS_NopQuickTabs_ProductTab");
			tablesToDrop.Add("SS_NopQuickTabs_CategoryTab");
			tablesToDrop.Add("SS_NopQuickTabs_ManufacturerTab");
			tablesToDrop.Add("Tab");

			return tablesToDrop;
		}

		protected override void SetDatabaseInitializerToNull()
		{
			// A null initializer keeps Entity Framework from creating or changing the schema on
			// its own.
			System.Data.Entity.Database.SetInitializer<NopQuickTabsObjectContext>(null);
		}
	}
}
