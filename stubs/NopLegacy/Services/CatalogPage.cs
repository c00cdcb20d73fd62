// Stand-in for the older host platform: what the catalog controller's constructor takes and what
// its pages call: paged lists, the visitor's address, category templates, the working currency and
// its conversion and format, tax rates, and the services it only passes on (no members). Registered
// by the registrar at the end, with the product page's services it takes (ProductPage.cs); the
// configuration provider, pictures, customer activities and recently viewed products are the host
// services' own, registered with them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Helpers;
using Nop.Services.Logging;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Services.Tax;

namespace Nop.Core
{
    /// <summary>
    /// Most services here are empty types that exist only so the catalog controller's constructor
    /// can be resolved. The ones with members work from a repository, a setting, the request or the
    /// working currency. The registrar registers each listed type per HTTP request under all the
    /// interfaces it implements.
    /// </summary>
    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
    }

    /// <summary>
    /// One page (0-based index) of a query.
    /// </summary>
    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IQueryable<T> source, int pageIndex, int pageSize)
        {
            TotalCount = source.Count();
            TotalPages = TotalCount / pageSize + (TotalCount % pageSize > 0 ? 1 : 0);
            PageIndex = pageIndex;
            PageSize = pageSize;
            AddRange(source.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }
        public int TotalPages { get; private set; }
    }

    public interface IWebHelper
    {
        string GetCurrentIpAddress();
    }

    public class WebHelper : IWebHelper
    {
        public string GetCurrentIpAddress()
        {
            var context = System.Web.HttpContext.Current;
            return context == null ? string.Empty : context.Request.UserHostAddress ?? string.Empty;
        }
    }
}

namespace Nop.Services.Catalog
{
    public interface ICategoryTemplateService
    {
        CategoryTemplate GetCategoryTemplateById(int categoryTemplateId);
    }

    public class CategoryTemplateService : ICategoryTemplateService
    {
        private readonly IRepository<CategoryTemplate> _categoryTemplateRepository;

        public CategoryTemplateService(IRepository<CategoryTemplate> categoryTemplateRepository)
        {
            _categoryTemplateRepository = categoryTemplateRepository;
        }

        public CategoryTemplate GetCategoryTemplateById(int categoryTemplateId)
        {
            return categoryTemplateId == 0 ? null : _categoryTemplateRepository.GetById(categoryTemplateId);
        }
    }

    public interface IPriceFormatter
    {
        string FormatPrice(decimal price);
    }

    /// <summary>
    /// A price in the working currency's format.
    /// </summary>
    public class PriceFormatter : IPriceFormatter
    {
        private readonly IWorkContext _workContext;

        public PriceFormatter(IWorkContext workContext)
        {
            _workContext = workContext;
        }

        public string FormatPrice(decimal price)
        {
            var currency = _workContext.WorkingCurrency;
            // The stub ignores the currency's custom formatting and falls back to en-US when there
            // is no display locale. nopCommerce applies the custom format first and, with no
            // locale, shows the number followed by the currency code.
            return price.ToString("C", CultureInfo.GetCultureInfo(currency == null || string.IsNullOrEmpty(currency.DisplayLocale) ? "en-US" : currency.DisplayLocale));
        }
    }

    public interface IProductTemplateService { }
    public interface IManufacturerTemplateService { }
    public interface IProductAttributeService { }
    public interface IProductAttributeParser { }
    public interface IPriceCalculationService { }
    public interface IProductTagService { }
    public interface IBackInStockSubscriptionService { }
    public class ProductTemplateService : IProductTemplateService { }
    public class ManufacturerTemplateService : IManufacturerTemplateService { }
    public class ProductAttributeService : IProductAttributeService { }
    public class ProductAttributeParser : IProductAttributeParser { }
    public class PriceCalculationService : IPriceCalculationService { }
    public class ProductTagService : IProductTagService { }
    public class BackInStockSubscriptionService : IBackInStockSubscriptionService { }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService
    {
        decimal ConvertToPrimaryStoreCurrency(decimal amount, Currency sourceCurrency);
    }

    public class CurrencyService : ICurrencyService
    {
        public decimal ConvertToPrimaryStoreCurrency(decimal amount, Currency sourceCurrency)
        {
            // The stub divides by the source rate only, as if the primary store currency's rate
            // were 1, and does not check for a zero rate. nopCommerce also applies the primary
            // currency's own rate.
            return amount / sourceCurrency.Rate;
        }
    }
}

namespace Nop.Services.Tax
{
    public interface ITaxService
    {
        decimal GetTaxRate(int taxCategoryId, Customer customer);
    }

    /// <summary>
    /// The rate (percent) of a tax category is the setting "taxrate.taxcategory{id}"; none is 0.
    /// </summary>
    public class TaxService : ITaxService
    {
        private readonly ISettingService _settingService;

        public TaxService(ISettingService settingService)
        {
            _settingService = settingService;
        }

        public decimal GetTaxRate(int taxCategoryId, Customer customer)
        {
            // The stub ignores the customer and reads a setting directly. nopCommerce asks the
            // active tax provider and gives 0 for a tax-exempt customer.
            return _settingService.GetSettingByKey("taxrate.taxcategory" + taxCategoryId, 0m);
        }
    }
}

namespace Nop.Services.Common
{
    public interface IGenericAttributeService { }
    public class GenericAttributeService : IGenericAttributeService { }
}

namespace Nop.Services.Helpers
{
    public interface IDateTimeHelper { }
    public class DateTimeHelper : IDateTimeHelper { }
}

namespace Nop.Services.Media
{
    public interface IDownloadService { }
    public class DownloadService : IDownloadService { }
}

namespace Nop.Services.Orders
{
    public interface IShoppingCartService { }
    public interface IOrderReportService { }
    public class ShoppingCartService : IShoppingCartService { }
    public class OrderReportService : IOrderReportService { }
}

namespace Nop.Web.Framework.UI.Captcha
{
    public class CaptchaSettings : ISettings { }
}

namespace Nop.Web.Framework
{
    public class CatalogDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            foreach (var type in new[]
            {
                typeof(WebHelper), typeof(CategoryTemplateService), typeof(PriceFormatter), typeof(ProductTemplateService),
                typeof(ManufacturerTemplateService), typeof(ProductAttributeService), typeof(ProductAttributeParser),
                typeof(PriceCalculationService), typeof(SpecificationAttributeService),
                typeof(CompareProductsService), typeof(ProductTagService), typeof(BackInStockSubscriptionService), typeof(CurrencyService),
                typeof(TaxService), typeof(GenericAttributeService), typeof(CustomerContentService), typeof(DateTimeHelper),
                typeof(DownloadService), typeof(WorkflowMessageService),
                typeof(ShoppingCartService), typeof(OrderReportService), typeof(PermissionService)
            })
                builder.RegisterType(type).As(type.GetInterfaces()).InstancePerHttpRequest();
        }

        public int Order
        {
            get { return 0; }
        }
    }

    public partial class WorkContext
    {
        /// <summary>
        /// The first published currency.
        /// </summary>
        public Currency WorkingCurrency
        {
            // The stub ignores the customer's chosen currency. nopCommerce prefers that currency
            // before falling back to a published one.
            get { return EngineContext.Current.Resolve<IRepository<Currency>>().Table.Where(c => c.Published).OrderBy(c => c.DisplayOrder).FirstOrDefault(); }
        }

        public Nop.Core.Domain.Tax.TaxDisplayType TaxDisplayType
        {
            get { return EngineContext.Current.Resolve<Nop.Core.Domain.Tax.TaxSettings>().TaxDisplayType; }
        }
    }
}

namespace Nop.Core
{
    public partial interface IWorkContext
    {
        Currency WorkingCurrency { get; }
        Nop.Core.Domain.Tax.TaxDisplayType TaxDisplayType { get; }
    }
}
