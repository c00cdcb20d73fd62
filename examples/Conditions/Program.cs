// An example caller of the conditions library (ObneRia.Nop.Conditions), doing the part of a plugin that puts a condition
// on its entities. Against the start's database (ObneRia.Core installed), through the library's
// services as the host registers them, it installs the conditions of an entity type, gives one entity
// the condition "product in the category Notebooks", prints the condition editor's URL on the store,
// checks the condition for two products and the sample customer, and lists the products matching it
// with their price and stock figures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Data;
using Nop.Services.Events;
using Nop.Web.Framework;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Conditions.Helpers;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ConditionsExample
{
    public static class Program
    {
        private const EntityType CallerEntityType = EntityType.Nop_Plugins_JCarousel;
        private const int CallerEntityId = 1;

        /// <summary>args[0]: the start's database file, stubs/Nop.Web/App_Data/nop.db by default.</summary>
        public static async Task<int> Main(string[] args)
        {
            var database = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("stubs", "Nop.Web", "App_Data", "nop.db"));
            if (!File.Exists(database))
            {
                Console.Error.WriteLine($"{database} is missing: start the store once and install ObneRia.Core on /Admin/Plugin/List.");
                return 1;
            }

            using var provider = BuildHostServices(database);
            EngineContext.Replace(new NopEngine { ServiceProvider = provider });
            using var scope = provider.CreateScope();
            var services = scope.ServiceProvider;
            var conditionService = services.GetRequiredService<IConditionService>();

            // A plugin's install: the conditions of its entity type.
            await services.GetRequiredService<IConditionsInstallerService>().InstallConditionsForEntityAsync(CallerEntityType);

            // One entity's condition: the default group (its value "Fail" is what the editor's default
            // field edits) and one group with the statement "product in the category Notebooks".
            var notebooks = services.GetRequiredService<IRepository<Category>>().Table.First(c => c.Name == "Notebooks");
            var condition = await conditionService.CreateConditionAsync(new Condition { Name = "Products in Notebooks", Active = true });
            await services.GetRequiredService<IEntityConditionService>().InsertEntityConditionAsync(
                new EntityCondition { ConditionId = condition.Id, EntityType = CallerEntityType, EntityId = CallerEntityId });
            foreach (var statement in new[]
            {
                new ConditionStatement { ConditionType = ConditionType.Default, OperatorType = OperatorType.EqualTo, Value = "Fail" },
                new ConditionStatement { ConditionType = ConditionType.Product, ConditionProperty = (int)ProductConditionProperty.Category, OperatorType = OperatorType.EqualTo, Value = notebooks.Id.ToString() }
            })
            {
                var group = new ConditionGroup();
                await conditionService.CreateConditionGroupAsync(condition, group);
                await conditionService.CreateConditionStatementAsync(group, statement);
            }

            var store = await services.GetRequiredService<IStoreContext>().GetCurrentStoreAsync();
            Console.WriteLine($"Condition {condition.Id} \"{condition.Name}\" of {CallerEntityType} {CallerEntityId}");
            Console.WriteLine($"Editor: {store.Url.TrimEnd('/')}/Admin/ConditionsAdmin/Edit/{condition.Id}");

            // The checker, for the sample customer with a notebook and with another product.
            var customer = await services.GetRequiredService<IWorkContext>().GetCurrentCustomerAsync();
            var checker = services.GetRequiredService<IConditionChecker>();
            var products = services.GetRequiredService<IRepository<Product>>().Table.Where(p => !p.Deleted).OrderBy(p => p.Id).ToList();
            var productCategories = services.GetRequiredService<IRepository<ProductCategory>>().Table;
            var notebook = products.First(p => productCategories.Any(pc => pc.ProductId == p.Id && pc.CategoryId == notebooks.Id));
            var other = products.First(p => !productCategories.Any(pc => pc.ProductId == p.Id && pc.CategoryId == notebooks.Id));
            foreach (var product in new[] { notebook, other })
                Console.WriteLine($"Check {customer.Email} with {product.Name}: {await checker.CheckAsync(condition, new List<BaseEntity> { customer, product })}");

            // The products matching the condition, with their price and stock figures.
            var prices = services.GetRequiredService<IProductPriceService>();
            foreach (var product in await services.GetRequiredService<IProductConditionService>().GetProductsBasedOnAConditionAsync(condition))
            {
                var quantity = await prices.GetProductQuantityAsync(product);
                Console.WriteLine($"Match {product.Name}: min price {await prices.GetMinPriceAsync(product):0.00}, " +
                    $"below old price by {await prices.GetOldPriceNewPriceDifferencePercentageAsync(product):0.##}%, " +
                    $"max discount {await prices.GetMaxDiscountPercentageAsync(product):0.##}%, stock {(quantity == int.MinValue ? "not managed" : quantity)}");
            }
            return 0;
        }

        /// <summary>The host's registration (stubs/Nop.Web/Program.cs) over the database, without the web application.</summary>
        private static ServiceProvider BuildHostServices(string database)
        {
            var services = new ServiceCollection();
            services.AddNopHost(Path.GetDirectoryName(Path.GetDirectoryName(database)), "Data Source=" + database);
            var typeFinder = new AppDomainTypeFinder();
            var mvc = services.AddControllersWithViews();
            foreach (var assembly in typeFinder.GetAssemblies().Where(a => a.GetName().Name!.StartsWith("ObneRia", StringComparison.Ordinal)))
                mvc.AddApplicationPart(assembly);
            var configuration = new ConfigurationBuilder().Build();
            foreach (var startup in typeFinder.FindClassesOfType<INopStartup>().Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order))
                startup.ConfigureServices(services, configuration);
            foreach (var registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>().Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
                registrar.Register(services, typeFinder, new AppSettings());
            foreach (var consumer in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
            {
                foreach (var serviceType in consumer.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
                    services.AddScoped(serviceType, consumer);
            }
            return services.BuildServiceProvider();
        }
    }
}
