/*
 * Runs the web host in-process on its own temporary SQLite file for integration tests. It installs
 * the core plugin through the admin endpoint, then restarts the host on the same database. It then
 * offers helpers that resolve services, insert entities, and send form posts and GETs
 * synchronously. All test classes in the "host" collection share one instance, and parallelization
 * is off for the assembly, so data written by one test is seen by the next. Dispose stops the host
 * and deletes the database file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneRia.Tests
{
    /// <summary>
    /// The host (stubs/Nop.Web) on a fresh SQLite file with the sample store, "ObneRia.Core"
    /// installed from the admin plugin list, and the host started again after it.
    /// </summary>
    public class HostFixture : IDisposable
    {
        private readonly string _databasePath;
        private WebApplicationFactory<Program> _factory;

        public HostFixture()
        {
            // The GUID in the file name gives each fixture its own database. Restart keeps the
            // same path, so data survives restarts.
            _databasePath = Path.Combine(Path.GetTempPath(), "obneria-tests-" + Guid.NewGuid().ToString("N") + ".db");
            Start();
            InstallPlugin("ObneRia.Core");
            Restart();
            // Read after the restart. Store and Language are the first rows, and AdminRole is the
            // role with system name "Administrators". A second store is inserted for tests that
            // need a store scope other than the main one.
            Store = Services.GetRequiredService<IRepository<Store>>().Table.First();
            Language = Services.GetRequiredService<IRepository<Language>>().Table.First();
            AdminRole = Services.GetRequiredService<IRepository<CustomerRole>>().Table.First(r => r.SystemName == "Administrators");
            OtherStore = Insert(new Store { Name = "Other store", DisplayOrder = 1 });
        }

        public IServiceProvider Services => _factory.Services;
        public HttpClient Client { get; private set; }
        public Store Store { get; }
        public Store OtherStore { get; }
        public Language Language { get; }
        public CustomerRole AdminRole { get; }

        private void Start()
        {
            // Only the connection string is overridden, which points the host at the temporary
            // SQLite file.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
                builder.UseSetting("ConnectionStrings:Default", $"Data Source={_databasePath}"));
            // Redirects are not followed, so InstallPlugin and UninstallPlugin can assert the
            // redirect status itself.
            Client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        }

        /// <summary>Starts the host again on the same database, as after installing a plugin.</summary>
        public void Restart()
        {
            // The old factory is disposed and Start replaces Client, so callers should read Client
            // again instead of keeping an earlier instance.
            _factory.Dispose();
            Start();
        }

        /// <summary>
        /// Each call opens a new DI scope, so two Resolve calls do not share scoped services.
        /// </summary>
        public T Resolve<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        public T Insert<T>(T entity) where T : global::Nop.Core.BaseEntity
        {
            // Blocks on the async insert. Callers then read the Id from the returned instance.
            Resolve<IRepository<T>>().InsertAsync(entity).GetAwaiter().GetResult();
            return entity;
        }

        public Product InsertProduct(string name, Action<Product> change = null)
        {
            // Published and created now by default. The optional callback adjusts fields before
            // the insert.
            var product = new Product { Name = name, Published = true, CreatedOnUtc = DateTime.UtcNow };
            change?.Invoke(product);
            return Insert(product);
        }

        /// <summary>
        /// Does not check the status; callers assert on the response when they need to.
        /// </summary>
        public HttpResponseMessage Post(string url, params (string Key, string Value)[] form) =>
            Client.PostAsync(url, new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value)))).GetAwaiter().GetResult();

        public string Get(string url)
        {
            var response = Client.GetAsync(url).GetAwaiter().GetResult();
            // Any status outside 2xx throws, including a redirect, because redirects are not
            // followed.
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// A redirect is the only accepted answer; any other status fails the calling test.
        /// </summary>
        public void InstallPlugin(string systemName) => Assert.Equal(System.Net.HttpStatusCode.Redirect, Post("/Admin/Plugin/Install", ("systemName", systemName)).StatusCode);

        public void UninstallPlugin(string systemName) => Assert.Equal(System.Net.HttpStatusCode.Redirect, Post("/Admin/Plugin/Uninstall", ("systemName", systemName)).StatusCode);

        public void Dispose()
        {
            _factory.Dispose();
            // Deleted after the factory is disposed, so the file is removed only once the host has
            // stopped.
            File.Delete(_databasePath);
        }
    }

    /// <summary>
    /// Binds the collection name "host" to a single HostFixture shared by every class marked with
    /// it.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
