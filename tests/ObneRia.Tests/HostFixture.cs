using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Web.Framework;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Configuration;
using ObneRia.Nop.Services.Helpers;
using Xunit;

namespace ObneRia.Tests
{
    /// <summary>The host stand-in's container over a fresh SQLite file with one store, language and administrator.</summary>
    public class HostFixture
    {
        public HostFixture()
        {
            var folder = Path.Combine(Path.GetTempPath(), "obneria-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var services = new ServiceCollection();
            services.AddNopHost(folder, $"Data Source={Path.Combine(folder, "test.db")}");
            services.AddScoped<ICategoryServicenorveRia, CategoryServicenorveRia>();
            services.AddScoped<IManufacturerServicenorveRia, ManufacturerServicenorveRia>();
            services.AddScoped<IVendorServicenorveRia, VendorServicenorveRia>();
            services.AddScoped<IProductsCountServicenorveRia, ProductsCountServicenorveRia>();
            services.AddScoped<IAclHelper, AclHelper>();
            services.AddScoped<IStoreHelper, StoreHelper>();
            services.AddScoped<ILocalizedSettingService, LocalizedSettingService>();
            services.AddScoped(typeof(ObneRia.Nop.Core.ILocalizedConfigurationProvider<>), typeof(LocalizedConfigurationProvider<>));
            Services = services.BuildServiceProvider();
            EngineContext.Replace(new NopEngine { ServiceProvider = Services });
            NopHostServiceCollectionExtensions.CreateHostTables();

            Store = Insert(new Store { Name = "Store" });
            Insert(new Store { Name = "Other store", DisplayOrder = 1 });
            Language = Insert(new Language { Name = "English", LanguageCulture = "en-US", Published = true });
            Insert(new Currency { Name = "Euro", CurrencyCode = "EUR", Rate = 1, Published = true });
            var admin = Insert(new Customer { Email = "admin@store.example", Active = true });
            AdminRole = Insert(new CustomerRole { Name = "Administrators", SystemName = "Administrators", Active = true });
            Insert(new CustomerCustomerRoleMapping { CustomerId = admin.Id, CustomerRoleId = AdminRole.Id });
        }

        public ServiceProvider Services { get; }
        public Store Store { get; }
        public Language Language { get; }
        public CustomerRole AdminRole { get; }

        public T Resolve<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        public T Insert<T>(T entity) where T : global::Nop.Core.BaseEntity
        {
            Resolve<IRepository<T>>().InsertAsync(entity).GetAwaiter().GetResult();
            return entity;
        }

        public Product InsertProduct(string name, Action<Product> change = null)
        {
            var product = new Product { Name = name, Published = true, CreatedOnUtc = DateTime.UtcNow };
            change?.Invoke(product);
            return Insert(product);
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
