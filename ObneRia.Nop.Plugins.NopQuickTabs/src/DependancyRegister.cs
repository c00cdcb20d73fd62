/*
 * Wires the plugin into Autofac. It registers the tab service, a repository for each tab entity
 * and the plugin's object context under the shared context name. It also creates the model maps
 * that ToModel and ToEntity rely on.
 */
using Autofac;
using Autofac.Integration.Mvc;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.NopQuickTabs.Database;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;
using ObneRia.Nop.Plugins.NopQuickTabs.Services;

namespace ObneRia.Nop.Plugins.NopQuickTabs
{
	public class DependancyRegister : BaseDependancyRegistrarnorveRia
	{
		#region Ctor
		public DependancyRegister()
			: base(ContextName.Name) { }
		#endregion

		protected override void RegisterPluginServices(ContainerBuilder builder)
		{
			// One TabService per HTTP request, matching the request scope the controller is
			// resolved in.
			builder.RegisterType<TabService>().As<ITabService>().InstancePerHttpRequest();
		}

		protected override void RegisterPluginRepositories(ContainerBuilder builder)
		{

			// One generic repository per entity type mapped in NopQuickTabsObjectContext.
			base.RegisterPluginRepository<Tab>(builder);
			base.RegisterPluginRepository<ProductTab>(builder);
			base.RegisterPluginRepository<CategoryTab>(builder);
			base.RegisterPluginRepository<ManufacturerTab>(builder);
		}

		protected override void RegisterPluginObjectContext(ContainerBuilder builder)
		{
			// The factory receives the connection string from the base registrar and builds the
			// context from it.
			base.RegisterPluginObjectContext<NopQuickTabsObjectContext>(builder, (connectionString) => new NopQuickTabsObjectContext(connectionString));
		}
		protected override void CreateModelMappings()
		{
			// Required by the controller's ToModel and ToEntity conversions for tabs and settings.
			CreateMvcModelMap<Tab, TabModel>();
			CreateMvcModelMap<TabSettings, TabSettingsModel>();
		}
	}
}
