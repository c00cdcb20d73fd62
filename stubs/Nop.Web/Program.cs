// Stand-in for the host platform's web application: the start of the program. It does the host's
// part: the database, the sample store, the plugins' start-ups, registrars, consumers and routes,
// the store pages and the admin pages.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Services.Events;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc.Routing;
using Nop.Web.Infrastructure;

var builder = WebApplication.CreateBuilder(args);
builder.Host.UseDefaultServiceProvider(options =>
{
    options.ValidateScopes = false;
    options.ValidateOnBuild = false;
});

var contentRoot = builder.Environment.ContentRootPath;
Directory.CreateDirectory(Path.Combine(contentRoot, "Plugins"));
Directory.CreateDirectory(Path.Combine(contentRoot, "App_Data"));
var connectionString = builder.Configuration.GetConnectionString("Default")
    .Replace("Data Source=App_Data/", "Data Source=" + Path.Combine(contentRoot, "App_Data") + "/");

var services = builder.Services;
services.AddNopHost(contentRoot, connectionString);
var typeFinder = new AppDomainTypeFinder();
var mvc = services.AddControllersWithViews().AddRazorRuntimeCompilation();
foreach (var assembly in typeFinder.GetAssemblies().Where(a => a.GetName().Name!.StartsWith("ObneRia", StringComparison.Ordinal)))
{
    if (mvc.PartManager.ApplicationParts.All(p => p.Name != assembly.GetName().Name))
        mvc.AddApplicationPart(assembly);
}
services.AddWebOptimizer();

var startups = typeFinder.FindClassesOfType<INopStartup>().Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order).ToList();
foreach (var startup in startups)
    startup.ConfigureServices(services, builder.Configuration);
// Registrars get a new AppSettings with no members, not settings loaded from configuration as the
// platform passes.
foreach (var registrar in typeFinder.FindClassesOfType<IDependencyRegistrar>().Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
    registrar.Register(services, typeFinder, new AppSettings());
foreach (var consumer in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
{
    foreach (var serviceType in consumer.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
        services.AddScoped(serviceType, consumer);
}

var app = builder.Build();
EngineContext.Replace(new NopEngine { ServiceProvider = app.Services });
NopHostServiceCollectionExtensions.CreateHostTables();
SampleData.InstallIfEmpty(app.Services, Path.Combine(contentRoot, "App_Data", "sample-data.json"));

app.UseStaticFiles();
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(contentRoot, "Plugins")), RequestPath = "/Plugins" });
app.UseRouting();
foreach (var startup in startups)
    startup.Configure(app);

foreach (var routeProvider in typeFinder.FindClassesOfType<IRouteProvider>().Select(t => (IRouteProvider)Activator.CreateInstance(t)).OrderByDescending(r => r.Priority))
    routeProvider.RegisterRoutes(app);
HostRoutes.Register(app);

app.Run();

public partial class Program
{
}
