// Stand-in for the older host platform: the web framework's base classes and attributes, the work
// context (every request acts as the sample store's administrator in its first language), the
// route publisher, the admin menu and pager contracts, the catalog's page and product box models, and
// the registration of the host services.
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

    public partial class WorkContext : IWorkContext
    {
        private readonly ICustomerService _customerService;
        private readonly ILanguageService _languageService;

        public WorkContext(ICustomerService customerService, ILanguageService languageService)
        {
            _customerService = customerService;
            _languageService = languageService;
        }

        /// <summary>
        /// Every request gets the first active customer in this stub, whoever calls, while the host
        /// finds the customer from the signed-in user or a guest cookie and creates a guest when
        /// there is none.
        /// </summary>
        public Customer CurrentCustomer
        {
            get { return _customerService.GetAllCustomers().FirstOrDefault(c => c.Active); }
        }

        /// <summary>
        /// The first language is always used here, while the host uses the language the customer
        /// chose.
        /// </summary>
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
            // Repositories here are MemoryRepository, where the host registers repositories backed
            // by its Entity Framework data context.
            builder.RegisterGeneric(typeof(MemoryRepository<>)).As(typeof(IRepository<>)).InstancePerLifetimeScope();
            builder.RegisterType<MemoryCacheManager>().As<ICacheManager>().SingleInstance();
            builder.RegisterType<WorkContext>().As<IWorkContext>().InstancePerHttpRequest();
            builder.RegisterType<SettingService>().As<ISettingService>().InstancePerHttpRequest();
            builder.RegisterSource(new SettingsSource());
            builder.RegisterType<LanguageService>().As<ILanguageService>().InstancePerHttpRequest();
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().InstancePerHttpRequest();
            builder.RegisterType<LocalizedEntityService>().As<ILocalizedEntityService>().InstancePerHttpRequest();
            builder.RegisterType<Nop.Services.Media.PictureService>().As<Nop.Services.Media.IPictureService>().InstancePerHttpRequest();
            builder.RegisterType<CustomerService>().As<ICustomerService>().InstancePerHttpRequest();
            builder.RegisterType<UrlRecordService>().As<IUrlRecordService>().InstancePerHttpRequest();
            builder.RegisterType<CategoryService>().As<ICategoryService>().InstancePerHttpRequest();
            builder.RegisterType<ManufacturerService>().As<IManufacturerService>().InstancePerHttpRequest();
            builder.RegisterType<ProductService>().As<IProductService>().InstancePerHttpRequest();
            builder.RegisterType<RecentlyViewedProductsService>().As<IRecentlyViewedProductsService>().InstancePerHttpRequest();
            builder.RegisterGeneric(typeof(ConfigurationProvider<>)).As(typeof(IConfigurationProvider<>)).InstancePerHttpRequest();
            builder.RegisterType<PluginFinder>().As<IPluginFinder>().SingleInstance();
            builder.RegisterType<WidgetService>().As<IWidgetService>().InstancePerHttpRequest();
            builder.RegisterType<ThemeContext>().As<IThemeContext>().InstancePerHttpRequest();
            builder.RegisterType<EventPublisher>().As<IEventPublisher>().SingleInstance();
            builder.RegisterType<RoutePublisher>().As<IRoutePublisher>().SingleInstance();
            builder.RegisterType<Nop.Services.Logging.CustomerActivityService>().As<Nop.Services.Logging.ICustomerActivityService>().InstancePerHttpRequest();
            builder.Register(c => (HttpContextBase)new HttpContextWrapper(HttpContext.Current)).As<HttpContextBase>().InstancePerHttpRequest();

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
        public int Id { get; set; }
    }
}

namespace Nop.Web.Framework.Localization
{
    /// <summary>
    /// A model with its values in each language.
    /// </summary>
    public interface ILocalizedModel<TLocalizedModel>
    {
        IList<TLocalizedModel> Locales { get; set; }
    }

    public interface ILocalizedModelLocal
    {
        int LanguageId { get; set; }
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// Mono checks a request's whole form when it is first read, so the values of [AllowHtml]
        /// properties would be refused too: the stand-in leaves requests unchecked.
        /// </summary>
        protected BaseController()
        {
            ValidateRequest = false;
        }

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

namespace Nop.Web.Framework.Controllers
{
    /// <summary>
    /// The action answers a post that holds one of the form values (the submit buttons' names).
    /// </summary>
    public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        private readonly string[] _submitButtonNames;

        public FormValueRequiredAttribute(params string[] submitButtonNames)
        {
            _submitButtonNames = submitButtonNames;
        }

        public override bool IsValidForRequest(ControllerContext controllerContext, MethodInfo methodInfo)
        {
            var form = controllerContext.HttpContext.Request.Form;
            // Any non-null value counts here, even an empty one, while the host needs a non-empty
            // value.
            return _submitButtonNames.Any(name => form[name] != null);
        }
    }

    /// <summary>
    /// Sets the action's parameter: whether the form value of the name is the given value (which
    /// submit button was used).
    /// </summary>
    public class FormValueExistsAttribute : ActionFilterAttribute
    {
        private readonly string _name;
        private readonly string _value;
        private readonly string _actionParameterName;

        public FormValueExistsAttribute(string name, string value, string actionParameterName)
        {
            _name = name;
            _value = value;
            _actionParameterName = actionParameterName;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var formValue = filterContext.HttpContext.Request.Form[_name];
            filterContext.ActionParameters[_actionParameterName] = string.Equals(formValue, _value, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Nop.Web.Controllers
{
    public abstract class BaseNopController : Nop.Web.Framework.Controllers.BaseController
    {
    }
}

namespace Nop.Web.Framework.Controllers
{
    /// <summary>
    /// Lets in only a request that acts as a customer (here always the sample administrator).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class AdminAuthorizeAttribute : FilterAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            // The host also checks the permission to use the admin panel; in this stub any
            // non-null customer passes.
            if (EngineContext.Current.Resolve<IWorkContext>().CurrentCustomer == null)
                filterContext.Result = new HttpUnauthorizedResult();
        }
    }
}

namespace Nop.Admin.Controllers
{
    using Nop.Services.Localization;
    using Nop.Web.Framework.Localization;

    public abstract class BaseNopController : Nop.Web.Framework.Controllers.BaseController
    {
        protected ActionResult AccessDeniedView()
        {
            // A plain 401 answer in this stub, while the host redirects to its admin access-denied
            // page.
            return new HttpUnauthorizedResult();
        }

        /// <summary>
        /// One locale of the model for each language, set up by configure (given its language).
        /// </summary>
        protected virtual void AddLocales<TLocalizedModelLocal>(ILanguageService languageService, IList<TLocalizedModelLocal> locales,
            Action<TLocalizedModelLocal, int> configure = null) where TLocalizedModelLocal : ILocalizedModelLocal, new()
        {
            foreach (var language in languageService.GetAllLanguages(true))
            {
                var locale = new TLocalizedModelLocal { LanguageId = language.Id };
                if (configure != null)
                    configure(locale, locale.LanguageId);
                locales.Add(locale);
            }
        }
    }
}

namespace Nop.Web.Models.Catalog
{
    public partial class CategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public IList<CategoryModel> SubCategories { get; set; }
        public IList<ProductOverviewModel> Products { get; set; }
    }

    public class ManufacturerModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public IList<ProductOverviewModel> Products { get; set; }
    }

    /// <summary>
    /// A product's box in a list: its price and whether its buy button is hidden.
    /// </summary>
    public class ProductOverviewModel
    {
        public ProductOverviewModel()
        {
            ProductPrice = new ProductPriceModel();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string SeName { get; set; }
        public ProductPriceModel ProductPrice { get; set; }

        public class ProductPriceModel
        {
            public string Price { get; set; }
            public bool DisableBuyButton { get; set; }
        }
    }

    public class ProductDetailsModel
    {
        public ProductDetailsModel()
        {
            ProductVariantModels = new List<ProductVariantModel>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string SeName { get; set; }
        public string MetaTitle { get; set; }
        public string MetaDescription { get; set; }
        public string MetaKeywords { get; set; }
        public IList<ProductVariantModel> ProductVariantModels { get; set; }

        public class ProductVariantModel
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Sku { get; set; }
            public ProductVariantPriceModel ProductVariantPrice { get; set; }

            public class ProductVariantPriceModel
            {
                /// <summary>
                /// The price as shown.
                /// </summary>
                public string Price { get; set; }
            }
        }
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
