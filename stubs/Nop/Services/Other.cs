// Stand-in for the host platform: logging, stores, and the message token provider with the
// services its constructor takes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Core.Domain.Logging
{
    public enum LogLevel
    {
        Debug = 10,
        Information = 20,
        Warning = 30,
        Error = 40,
        Fatal = 50
    }

    public class Log : BaseEntity
    {
        public int LogLevelId { get; set; }
        public string ShortMessage { get; set; }
        public string FullMessage { get; set; }
        public int? CustomerId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Core.Domain.Messages
{
    public class MessageTemplate : BaseEntity
    {
        public string Name { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsActive { get; set; }
    }

    public class MessageTemplatesSettings : ISettings
    {
        public bool CaseInvariantReplacement { get; set; }
    }
}

namespace Nop.Core.Domain
{
    public class StoreInformationSettings : ISettings
    {
        public string DefaultStoreTheme { get; set; } = "DefaultClean";
        public bool StoreClosed { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class CurrencySettings : ISettings
    {
        public int PrimaryStoreCurrencyId { get; set; }
    }
}

namespace Nop.Core.Domain.Payments
{
    public class PaymentSettings : ISettings
    {
        public List<string> ActivePaymentMethodSystemNames { get; set; } = new() { "Payments.StandIn" };
        public bool ShowPaymentMethodDescriptions { get; set; } = true;
    }
}

namespace Nop.Core.Domain.Tax
{
    public class TaxSettings : ISettings
    {
        public bool PricesIncludeTax { get; set; }
        public TaxBasedOn TaxBasedOn { get; set; } = TaxBasedOn.BillingAddress;
        public bool EuVatEnabled { get; set; }
        public bool EuVatEmailAdminWhenNewVatSubmitted { get; set; }
    }
}

namespace Nop.Core.Domain.Seo
{
    public class SeoSettings : ISettings
    {
        public string DefaultTitle { get; set; } = "Your store";
        public string PageTitleSeparator { get; set; } = ". ";
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null);
    }

    public class DefaultLogger : ILogger
    {
        private readonly IRepository<Log> _logRepository;

        public DefaultLogger(IRepository<Log> logRepository) => _logRepository = logRepository;

        /// <summary>
        /// The entry is always stored; this stub skips the enabled check and the ignore-word list
        /// that nopCommerce's logger applies.
        /// </summary>
        public async Task<Log> InsertLogAsync(LogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null)
        {
            var log = new Log { LogLevelId = (int)logLevel, ShortMessage = shortMessage, FullMessage = fullMessage, CustomerId = customer?.Id, CreatedOnUtc = DateTime.UtcNow };
            await _logRepository.InsertAsync(log);
            return log;
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();
        Task<Store> GetStoreByIdAsync(int storeId);
    }

    public class StoreService : IStoreService
    {
        private readonly IRepository<Store> _storeRepository;

        public StoreService(IRepository<Store> storeRepository) => _storeRepository = storeRepository;

        public Task<IList<Store>> GetAllStoresAsync() => _storeRepository.GetAllAsync(q => q.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id));

        public Task<Store> GetStoreByIdAsync(int storeId) => _storeRepository.GetByIdAsync(storeId);
    }
}

// Services the message token provider's constructor takes; it uses none of their members.
namespace Nop.Services.Common
{
    public interface IAddressAttributeFormatter { }
}

namespace Nop.Services.Blogs { public partial interface IBlogService { } }
namespace Nop.Services.News { public interface INewsService { } }
namespace Nop.Services.Html { public interface IHtmlFormatter { } }
namespace Nop.Services.Helpers { public partial interface IDateTimeHelper { } }
namespace Nop.Services.Shipping { public interface IShipmentService { } }
namespace Nop.Services.Customers { public interface ICustomerAttributeFormatter { } }
namespace Nop.Services.Vendors { public interface IVendorAttributeFormatter { } }
namespace Nop.Services.Messages
{
    using Microsoft.AspNetCore.Mvc.Infrastructure;
    using Microsoft.AspNetCore.Mvc.Routing;
    using Nop.Core.Domain;
    using Nop.Core.Domain.Catalog;
    using Nop.Core.Domain.Directory;
    using Nop.Core.Domain.Payments;
    using Nop.Core.Domain.Tax;
    using Nop.Core.Events;
    using Nop.Services.Blogs;
    using Nop.Services.Catalog;
    using Nop.Services.Common;
    using Nop.Services.Customers;
    using Nop.Services.Directory;
    using Nop.Services.Helpers;
    using Nop.Services.Html;
    using Nop.Services.Localization;
    using Nop.Services.News;
    using Nop.Services.Orders;
    using Nop.Services.Payments;
    using Nop.Services.Seo;
    using Nop.Services.Shipping;
    using Nop.Services.Stores;
    using Nop.Services.Vendors;

    public static class TokenGroupNames
    {
        public const string StoreTokens = "Store tokens";
        public const string CustomerTokens = "Customer tokens";
        public const string ProductTokens = "Product tokens";
        public const string OrderTokens = "Order tokens";
    }

    public interface IMessageTokenProvider
    {
        Task<IEnumerable<string>> GetListOfAllowedTokensAsync(IEnumerable<string> tokenGroups = null);
        IEnumerable<string> GetTokenGroups(MessageTemplate messageTemplate);
    }

    /// <summary>The tokens a message template may use, by group.</summary>
    public class MessageTokenProvider : IMessageTokenProvider
    {
        /// <summary>
        /// A fixed short list per group; nopCommerce's provider offers many more tokens in each
        /// group.
        /// </summary>
        private static readonly Dictionary<string, IEnumerable<string>> _allowedTokens = new()
        {
            { TokenGroupNames.StoreTokens, new[] { "%Store.Name%", "%Store.URL%", "%Store.Email%" } },
            { TokenGroupNames.CustomerTokens, new[] { "%Customer.Email%", "%Customer.FullName%" } },
            { TokenGroupNames.ProductTokens, new[] { "%Product.ID%", "%Product.Name%", "%Product.SKU%" } },
            { TokenGroupNames.OrderTokens, new[] { "%Order.OrderNumber%", "%Order.OrderTotal%" } }
        };

        /// <summary>
        /// None of these arguments is kept or used; nopCommerce's provider uses these services to
        /// fill the tokens in.
        /// </summary>
        public MessageTokenProvider(CatalogSettings catalogSettings, CurrencySettings currencySettings, IActionContextAccessor actionContextAccessor,
            IAddressAttributeFormatter addressAttributeFormatter, IAddressService addressService, IBlogService blogService, ICountryService countryService,
            ICurrencyService currencyService, ICustomerAttributeFormatter customerAttributeFormatter, ICustomerService customerService,
            IDateTimeHelper dateTimeHelper, IEventPublisher eventPublisher, IGenericAttributeService genericAttributeService,
            IGiftCardService giftCardService, IHtmlFormatter htmlFormatter, ILanguageService languageService, ILocalizationService localizationService,
            INewsService newsService, IOrderService orderService, IPaymentPluginManager paymentPluginManager, IPaymentService paymentService,
            IPriceFormatter priceFormatter, IProductService productService, IRewardPointService rewardPointService, IShipmentService shipmentService,
            IStateProvinceService stateProvinceService, IStoreContext storeContext, IStoreService storeService, IUrlHelperFactory urlHelperFactory,
            IUrlRecordService urlRecordService, IVendorAttributeFormatter vendorAttributeFormatter, IWorkContext workContext,
            MessageTemplatesSettings templatesSettings, PaymentSettings paymentSettings, StoreInformationSettings storeInformationSettings, TaxSettings taxSettings)
        {
        }

        public virtual Task<IEnumerable<string>> GetListOfAllowedTokensAsync(IEnumerable<string> tokenGroups = null) =>
            Task.FromResult<IEnumerable<string>>(_allowedTokens
                .Where(x => tokenGroups == null || tokenGroups.Contains(x.Key))
                .SelectMany(x => x.Value)
                .ToList());

        /// <summary>
        /// Only names starting with OrderPlaced get the order group; nopCommerce picks the groups
        /// from a long list of template names.
        /// </summary>
        public virtual IEnumerable<string> GetTokenGroups(MessageTemplate messageTemplate) =>
            messageTemplate.Name != null && messageTemplate.Name.StartsWith("OrderPlaced", StringComparison.Ordinal)
                ? new[] { TokenGroupNames.StoreTokens, TokenGroupNames.OrderTokens, TokenGroupNames.CustomerTokens }
                : new[] { TokenGroupNames.StoreTokens, TokenGroupNames.CustomerTokens };
    }
}

namespace Nop.Services
{
    /// <summary>Serves the services that no code of the suite calls a member of yet.</summary>
    public class ServicesWithoutMembers : Common.IAddressAttributeFormatter, News.INewsService, Html.IHtmlFormatter, Shipping.IShipmentService,
        Customers.ICustomerAttributeFormatter, Vendors.IVendorAttributeFormatter
    {
    }
}
