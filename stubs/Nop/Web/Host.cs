// Stand-in for the host platform: the contexts of a request and the registration of the host's
// services. Every request acts as the sample store's administrator (no sign-in).
using System;
using System.Linq;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Tax;
using Nop.Services.Topics;
using Nop.Services.Vendors;
using Nop.Web.Framework.Themes;

namespace Nop.Web.Framework
{
    public partial class WebWorkContext : IWorkContext
    {
        /// <summary>
        /// Builds each request's customer, currency, language, store, URLs and theme from database
        /// rows and the request, and registers the host's services.
        /// </summary>
        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<CustomerRole> _customerRoleRepository;
        private readonly IRepository<CustomerCustomerRoleMapping> _mappingRepository;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IRepository<Language> _languageRepository;
        private Customer _customer;

        public WebWorkContext(IRepository<Customer> customerRepository, IRepository<CustomerRole> customerRoleRepository,
            IRepository<CustomerCustomerRoleMapping> mappingRepository, IRepository<Currency> currencyRepository, IRepository<Language> languageRepository)
        {
            _customerRepository = customerRepository;
            _customerRoleRepository = customerRoleRepository;
            _mappingRepository = mappingRepository;
            _currencyRepository = currencyRepository;
            _languageRepository = languageRepository;
        }

        /// <summary>The first active administrator.</summary>
        public Task<Customer> GetCurrentCustomerAsync()
        {
            _customer ??= (from c in _customerRepository.Table
                           join m in _mappingRepository.Table on c.Id equals m.CustomerId
                           join r in _customerRoleRepository.Table on m.CustomerRoleId equals r.Id
                           where c.Active && !c.Deleted && r.SystemName == NopCustomerDefaults.AdministratorsRoleName
                           orderby c.Id
                           select c).FirstOrDefault();
            return Task.FromResult(_customer);
        }

        /// <summary>
        /// Working currency and language both ignore the customer's and store's preferences, unlike
        /// nopCommerce: each is the first published row by display order, then Id, queried on every
        /// call.
        /// </summary>
        public Task<Currency> GetWorkingCurrencyAsync() =>
            Task.FromResult(_currencyRepository.Table.Where(c => c.Published).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).FirstOrDefault());

        public Task<Language> GetWorkingLanguageAsync() =>
            Task.FromResult(_languageRepository.Table.Where(l => l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).FirstOrDefault());
    }

    public class WebStoreContext : IStoreContext
    {
        private readonly IRepository<Store> _storeRepository;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public WebStoreContext(IRepository<Store> storeRepository, IHttpContextAccessor httpContextAccessor = null)
        {
            _storeRepository = storeRepository;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// The request's host name is not matched against store URLs as in nopCommerce; the first
        /// store by display order, then Id, is always current, or null when there are no stores.
        /// </summary>
        public Store GetCurrentStore() => _storeRepository.Table.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id).FirstOrDefault();

        public Task<Store> GetCurrentStoreAsync() => Task.FromResult(GetCurrentStore());

        public const string StoreScopeCookieName = "storeScope";

        /// <summary>The admin's store scope: the "storeScope" query value, else the one the admin set (a cookie), 0 for all stores.</summary>
        public Task<int> GetActiveStoreScopeConfigurationAsync()
        {
            var request = _httpContextAccessor?.HttpContext?.Request;
            var value = request?.Query.ContainsKey("storeScope") == true ? request.Query["storeScope"].ToString() : request?.Cookies[StoreScopeCookieName];
            // No request, an unparsable value or an id that names no store all give 0; nopCommerce
            // keeps the scope on the customer rather than in the query or a cookie.
            return Task.FromResult(int.TryParse(value, out var storeId) && _storeRepository.Table.Any(s => s.Id == storeId) ? storeId : 0);
        }
    }

    public partial class WebHelper : IWebHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public WebHelper(IHttpContextAccessor httpContextAccessor = null) => _httpContextAccessor = httpContextAccessor;

        private HttpRequest Request => _httpContextAccessor?.HttpContext?.Request;

        public bool IsCurrentConnectionSecured() => Request?.IsHttps ?? false;

        /// <summary>
        /// Built from the request rather than the store's configured URL as in nopCommerce: the
        /// scheme follows useSsl, else the request's own scheme, and the result ends in a slash;
        /// with no request it is "/".
        /// </summary>
        public string GetStoreLocation(bool? useSsl = null) =>
            Request == null ? "/" : $"{(useSsl ?? Request.IsHttps ? "https" : "http")}://{Request.Host}{Request.PathBase}/";

        public string GetThisPageUrl(bool includeQueryString, bool? useSsl = null, bool lowercaseUrl = false)
        {
            if (Request == null)
                return string.Empty;
            var url = GetStoreLocation(useSsl).TrimEnd('/') + Request.Path + (includeQueryString ? Request.QueryString.ToString() : string.Empty);
            return lowercaseUrl ? url.ToLowerInvariant() : url;
        }

        public string GetUrlReferrer() => Request?.Headers.Referer.ToString() ?? string.Empty;
    }

    /// <summary>The working theme is the setting "storeinformationsettings.defaultstoretheme".</summary>
    public class ThemeContext : IThemeContext
    {
        private readonly ISettingService _settingService;

        public ThemeContext(ISettingService settingService) => _settingService = settingService;

        /// <summary>
        /// Unlike nopCommerce, no customer-chosen theme is consulted: the global setting is read,
        /// defaulting to DefaultClean, and setting the theme rewrites it for every visitor.
        /// </summary>
        public Task<string> GetWorkingThemeNameAsync() =>
            _settingService.GetSettingByKeyAsync("storeinformationsettings.defaultstoretheme", "DefaultClean");

        public Task SetWorkingThemeNameAsync(string workingThemeName) =>
            _settingService.SetSettingAsync("storeinformationsettings.defaultstoretheme", workingThemeName);
    }

    public static class NopHostServiceCollectionExtensions
    {
        /// <summary>Registers the host's services, repositories and settings over the given database.</summary>
        public static IServiceCollection AddNopHost(this IServiceCollection services, string contentRoot, string connectionString)
        {
            DataSettingsManager.ConnectionString = connectionString;
            var typeFinder = new AppDomainTypeFinder();
            services.AddHttpContextAccessor();
            services.AddSingleton<ITypeFinder>(typeFinder);
            services.AddSingleton(new AppSettings());
            services.AddSingleton<INopFileProvider>(new NopFileProvider(contentRoot));
            services.AddSingleton<IStaticCacheManager, MemoryCacheManager>();
            services.AddSingleton<IEventPublisher, EventPublisher>();
            services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));
            services.AddScoped<IWorkContext, WebWorkContext>();
            services.AddScoped<IStoreContext, WebStoreContext>();
            services.AddScoped<IWebHelper, WebHelper>();
            services.AddScoped<IThemeContext, ThemeContext>();
            services.AddScoped<ISettingService, SettingService>();
            services.AddScoped<ILanguageService, LanguageService>();
            services.AddScoped<LocalizationService>();
            services.AddScoped<ILocalizationService>(sp => sp.GetRequiredService<LocalizationService>());
            services.AddScoped<ILocalizedEntityService>(sp => sp.GetRequiredService<LocalizationService>());
            services.AddScoped<ICustomerService, CustomerService>();
            services.AddScoped<IPermissionService, PermissionService>();
            services.AddScoped<IPictureService, PictureService>();
            services.AddScoped<IUrlRecordService, UrlRecordService>();
            services.AddScoped<ITopicService, TopicService>();
            services.AddScoped<IVendorService, VendorService>();
            services.AddScoped<ICurrencyService, CurrencyService>();
            services.AddScoped<ITaxService, TaxService>();
            services.AddScoped<IShoppingCartService, ShoppingCartService>();
            services.AddScoped<IProductService, ProductService>();
            services.AddScoped<ICategoryService, CategoryService>();
            services.AddScoped<IProductAttributeService, ProductAttributeService>();
            services.AddScoped<IPriceCalculationService, PriceCalculationService>();
            services.AddScoped<IPriceFormatter, PriceFormatter>();
            services.AddScoped<IManufacturerService, ManufacturerService>();
            services.AddScoped<IAclService, AclService>();
            services.AddScoped<IProductTemplateService, CatalogServicesWithoutMembers>();
            services.AddScoped<IRecentlyViewedProductsService, RecentlyViewedProductsService>();
            services.AddScoped<IOrderReportService, OrderReportService>();
            services.AddScoped<Nop.Web.Factories.IProductModelFactory, Nop.Web.Factories.ProductModelFactory>();
            services.AddScoped<Nop.Web.Areas.Admin.Factories.CatalogModelFactories>();
            services.AddScoped<Nop.Web.Areas.Admin.Factories.ICategoryModelFactory>(sp => sp.GetRequiredService<Nop.Web.Areas.Admin.Factories.CatalogModelFactories>());
            services.AddScoped<Nop.Web.Areas.Admin.Factories.IManufacturerModelFactory>(sp => sp.GetRequiredService<Nop.Web.Areas.Admin.Factories.CatalogModelFactories>());
            services.AddScoped<Nop.Web.Areas.Admin.Factories.IProductModelFactory>(sp => sp.GetRequiredService<Nop.Web.Areas.Admin.Factories.CatalogModelFactories>());
            services.AddScoped<Nop.Web.Areas.Admin.Factories.IVendorModelFactory>(sp => sp.GetRequiredService<Nop.Web.Areas.Admin.Factories.CatalogModelFactories>());
            services.AddScoped<Nop.Services.Stores.IStoreService, Nop.Services.Stores.StoreService>();
            services.AddScoped<Nop.Services.Logging.ILogger, Nop.Services.Logging.DefaultLogger>();
            services.AddScoped<Nop.Services.Plugins.IPluginService, Nop.Services.Plugins.PluginService>();
            services.AddSingleton<Nop.Data.Migrations.IMigrationManager, Nop.Data.Migrations.MigrationManager>();
            services.AddScoped<Nop.Services.Messages.IMessageTokenProvider, Nop.Services.Messages.MessageTokenProvider>();
            services.AddScoped<Nop.Web.Framework.UI.INopHtmlHelper, Nop.Web.Framework.UI.NopHtmlHelper>();
            services.AddScoped(sp => new Lazy<ILocalizationService>(sp.GetRequiredService<ILocalizationService>));
            services.AddSingleton<Microsoft.AspNetCore.Mvc.Infrastructure.IActionContextAccessor, Microsoft.AspNetCore.Mvc.Infrastructure.ActionContextAccessor>();
            foreach (var serviceType in typeof(Nop.Services.ServicesWithoutMembers).GetInterfaces())
                services.AddScoped(serviceType, typeof(Nop.Services.ServicesWithoutMembers));
            foreach (var compatibility in typeFinder.FindClassesOfType<Nop.Data.Mapping.INameCompatibility>())
                Nop.Data.Mapping.NameCompatibilityManager.Add((Nop.Data.Mapping.INameCompatibility)Activator.CreateInstance(compatibility));
            foreach (var settingsType in typeFinder.FindClassesOfType<ISettings>())
            {
                services.AddScoped(settingsType, sp => sp.GetRequiredService<ISettingService>()
                    .LoadSetting(settingsType, sp.GetRequiredService<IStoreContext>().GetCurrentStore()?.Id ?? 0));
            }
            Nop.Services.Logging.ActivityLogServiceCollectionExtensions.AddNopHostActivityLog(services);
            services.AddNopHostBlog();
            services.AddNopHostConditions();
            Nop.Services.CheckoutHostServices.AddNopHostCheckout(services);
            return services;
        }

        /// <summary>Creates the tables of the host's own entities that don't exist yet.</summary>
        public static void CreateHostTables()
        {
            // Tables come from linq2db's CreateTable with CreateIfNotExists for every concrete
            // BaseEntity type in that assembly, not from nopCommerce's migrations, so existing
            // tables keep their columns unchanged.
            using var db = DataSettingsManager.CreateDataConnection();
            var createTable = typeof(NopHostServiceCollectionExtensions).GetMethod(nameof(CreateTable), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            foreach (var type in typeof(BaseEntity).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(BaseEntity).IsAssignableFrom(t)))
                createTable!.MakeGenericMethod(type).Invoke(null, new object[] { db });
        }

        private static void CreateTable<T>(DataConnection db) where T : class =>
            db.CreateTable<T>(tableOptions: TableOptions.CreateIfNotExists);
    }
}
