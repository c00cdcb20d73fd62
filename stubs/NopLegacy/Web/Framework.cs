// Stand-in for the older host platform: the web framework's base classes and attributes, the work
// context (every request acts as the sample store's administrator in its first language), the
// route publisher, the admin menu and pager contracts, and the registration of the host services.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Integration.Mvc;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Core.Plugins;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Web.Framework.Mvc.Routes;
using Nop.Web.Framework.Themes;

namespace Nop.Web.Framework
{
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; private set; }

        public override string DisplayName
        {
            get { return EngineContext.Current.Resolve<ILocalizationService>().GetResource(ResourceKey); }
        }
    }

    public class WorkContext : IWorkContext
    {
        private readonly ICustomerService _customerService;
        private readonly ILanguageService _languageService;

        public WorkContext(ICustomerService customerService, ILanguageService languageService)
        {
            _customerService = customerService;
            _languageService = languageService;
        }

        public Customer CurrentCustomer
        {
            get { return _customerService.GetAllCustomers().FirstOrDefault(c => c.Active); }
        }

        public Language WorkingLanguage
        {
            get { return _languageService.GetAllLanguages().FirstOrDefault(); }
        }
    }

    /// <summary>
    /// Resolves every settings class from the stored settings, once per scope.
    /// </summary>
    public class SettingsSource : IRegistrationSource
    {
        private static readonly MethodInfo BuildMethod = typeof(SettingsSource).GetMethod("BuildRegistration", BindingFlags.Static | BindingFlags.NonPublic);

        public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<IComponentRegistration>> registrationAccessor)
        {
            var typedService = service as TypedService;
            if (typedService != null && typeof(ISettings).IsAssignableFrom(typedService.ServiceType) && typedService.ServiceType.IsClass && !typedService.ServiceType.IsAbstract)
                yield return (IComponentRegistration)BuildMethod.MakeGenericMethod(typedService.ServiceType).Invoke(null, null);
        }

        public bool IsAdapterForIndividualComponents
        {
            get { return false; }
        }

        private static IComponentRegistration BuildRegistration<TSettings>() where TSettings : ISettings, new()
        {
            return RegistrationBuilder.ForDelegate((c, p) => c.Resolve<ISettingService>().LoadSetting<TSettings>())
                .InstancePerLifetimeScope().CreateRegistration();
        }
    }

    public class DependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterControllers(typeFinder.GetAssemblies().ToArray());
            builder.RegisterGeneric(typeof(MemoryRepository<>)).As(typeof(IRepository<>)).InstancePerLifetimeScope();
            builder.RegisterType<MemoryCacheManager>().As<ICacheManager>().SingleInstance();
            builder.RegisterType<WorkContext>().As<IWorkContext>().InstancePerHttpRequest();
            builder.RegisterType<SettingService>().As<ISettingService>().InstancePerHttpRequest();
            builder.RegisterSource(new SettingsSource());
            builder.RegisterType<LanguageService>().As<ILanguageService>().InstancePerHttpRequest();
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().InstancePerHttpRequest();
            builder.RegisterType<CustomerService>().As<ICustomerService>().InstancePerHttpRequest();
            builder.RegisterType<UrlRecordService>().As<IUrlRecordService>().InstancePerHttpRequest();
            builder.RegisterType<CategoryService>().As<ICategoryService>().InstancePerHttpRequest();
            builder.RegisterType<ManufacturerService>().As<IManufacturerService>().InstancePerHttpRequest();
            builder.RegisterType<ProductService>().As<IProductService>().InstancePerHttpRequest();
            builder.RegisterType<PluginFinder>().As<IPluginFinder>().SingleInstance();
            builder.RegisterType<WidgetService>().As<IWidgetService>().InstancePerHttpRequest();
            builder.RegisterType<ThemeContext>().As<IThemeContext>().InstancePerHttpRequest();
            builder.RegisterType<EventPublisher>().As<IEventPublisher>().SingleInstance();
            builder.RegisterType<RoutePublisher>().As<IRoutePublisher>().SingleInstance();
            builder.Register(c => (HttpContextBase)new HttpContextWrapper(HttpContext.Current)).As<HttpContextBase>().InstancePerHttpRequest();
            builder.RegisterType<CompareProductsService>().As<ICompareProductsService>().InstancePerHttpRequest();
            builder.RegisterType<PermissionService>().As<IPermissionService>().InstancePerHttpRequest();

            foreach (var consumer in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
                builder.RegisterType(consumer)
                    .As(consumer.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)).ToArray())
                    .InstancePerHttpRequest();
        }

        public int Order
        {
            get { return 0; }
        }
    }
}

namespace Nop.Web.Framework.Mvc
{
    public class BaseNopModel
    {
    }

    public class BaseNopEntityModel : BaseNopModel
    {
        public virtual int Id { get; set; }
    }
}

namespace Nop.Web.Framework.Localization
{
    public interface ILocalizedModelLocal
    {
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// Shown on this page, or on the next one when persisted.
        /// </summary>
        protected virtual void SuccessNotification(string message, bool persistForTheNextRequest = true)
        {
            AddNotification("success", message, persistForTheNextRequest);
        }

        protected virtual void ErrorNotification(string message, bool persistForTheNextRequest = true)
        {
            AddNotification("error", message, persistForTheNextRequest);
        }

        private void AddNotification(string type, string message, bool persistForTheNextRequest)
        {
            var key = "notifications." + type;
            var store = persistForTheNextRequest ? (IDictionary<string, object>)TempData : ViewData;
            object messages;
            if (!store.TryGetValue(key, out messages))
                store[key] = messages = new List<string>();
            ((List<string>)messages).Add(message);
        }
    }
}

namespace Nop.Web.Controllers
{
    public abstract class BaseNopController : Nop.Web.Framework.Controllers.BaseController
    {
    }
}

namespace Nop.Admin.Controllers
{
    public abstract class BaseNopController : Nop.Web.Framework.Controllers.BaseController
    {
        protected virtual ActionResult AccessDeniedView()
        {
            return new HttpUnauthorizedResult();
        }
    }
}

namespace Nop.Web.Models.Catalog
{
    public class CategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
    }
}

namespace Nop.Web.Framework.Menu
{
    public class SiteMapNode
    {
        public SiteMapNode()
        {
            ChildNodes = new List<SiteMapNode>();
        }

        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public IList<SiteMapNode> ChildNodes { get; set; }
    }

    /// <summary>
    /// A plugin whose node (with its children) goes into the admin menu.
    /// </summary>
    public interface IAdminMenuPlugin : IPlugin
    {
        SiteMapNode BuildMenuItem();
    }
}

namespace Nop.Web.Framework.Mvc.Routes
{
    public interface IRouteProvider
    {
        void RegisterRoutes(RouteCollection routes);
        int Priority { get; }
    }

    public interface IRoutePublisher
    {
        void RegisterRoutes(RouteCollection routes);
    }

    /// <summary>
    /// Runs every route provider, the higher priority first.
    /// </summary>
    public class RoutePublisher : IRoutePublisher
    {
        private readonly ITypeFinder _typeFinder;

        public RoutePublisher(ITypeFinder typeFinder)
        {
            _typeFinder = typeFinder;
        }

        public void RegisterRoutes(RouteCollection routes)
        {
            foreach (var provider in _typeFinder.FindClassesOfType<IRouteProvider>()
                .Select(t => (IRouteProvider)Activator.CreateInstance(t, true))
                .OrderByDescending(p => p.Priority))
                provider.RegisterRoutes(routes);
        }
    }
}
