/*
 * Extends the message token provider with two extra token groups, Help Desk and Price Match, and
 * maps named message templates onto them. GetListOfAllowedTokensAsync appends the extra groups'
 * tokens to the base list, filtered by the group names the caller passes. GetTokenGroups picks the
 * groups a template may use by its exact name, so both methods must agree on the group name
 * strings. Templates with any other name keep the base behaviour.
 */
using Nop.Core;
using Nop.Core.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Stores;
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
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Services.Messages;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.Core.Services
{
    public class ObneRiaMessageTokenProvider : MessageTokenProvider
    {
        private Dictionary<string, IEnumerable<string>> _allowedTokens;

        /// <summary>
        /// Every dependency is forwarded to the base provider unchanged; this class adds no
        /// injected services of its own.
        /// </summary>
        public ObneRiaMessageTokenProvider(CatalogSettings catalogSettings,
            CurrencySettings currencySettings,
            IActionContextAccessor actionContextAccessor,
            IAddressAttributeFormatter addressAttributeFormatter,
            IAddressService addressService,
            IBlogService blogService,
            ICountryService countryService,
            ICurrencyService currencyService,
            ICustomerAttributeFormatter customerAttributeFormatter,
            ICustomerService customerService,
            IDateTimeHelper dateTimeHelper,
            IEventPublisher eventPublisher,
            IGenericAttributeService genericAttributeService,
            IGiftCardService giftCardService,
            IHtmlFormatter htmlFormatter,
            ILanguageService languageService,
            ILocalizationService localizationService,
            INewsService newsService,
            IOrderService orderService,
            IPaymentPluginManager paymentPluginManager,
            IPaymentService paymentService,
            IPriceFormatter priceFormatter,
            IProductService productService,
            IRewardPointService rewardPointService,
            IShipmentService shipmentService,
            IStateProvinceService stateProvinceService,
            IStoreContext storeContext,
            IStoreService storeService,
            IUrlHelperFactory urlHelperFactory,
            IUrlRecordService urlRecordService,
            IVendorAttributeFormatter vendorAttributeFormatter,
            IWorkContext workContext,
            MessageTemplatesSettings templatesSettings,
            PaymentSettings paymentSettings,
            StoreInformationSettings storeInformationSettings,
            TaxSettings taxSettings)
            : base(catalogSettings, currencySettings, actionContextAccessor, addressAttributeFormatter, addressService, blogService,
                  countryService, currencyService, customerAttributeFormatter, customerService, dateTimeHelper, eventPublisher, genericAttributeService, 
                  giftCardService, htmlFormatter, languageService, localizationService, newsService, orderService, 
                  paymentPluginManager, paymentService, priceFormatter, productService, rewardPointService, shipmentService,
                  stateProvinceService, storeContext, storeService, urlHelperFactory, urlRecordService, vendorAttributeFormatter,
                  workContext, templatesSettings, paymentSettings, storeInformationSettings, taxSettings)
        {
        }

        /// <summary>
        /// A null tokenGroups means every group: the base tokens plus all eleven extra tokens.
        /// </summary>
        public override async Task<IEnumerable<string>> GetListOfAllowedTokensAsync(IEnumerable<string> tokenGroups = null)
        {
            var baseAllowedTokens = await base.GetListOfAllowedTokensAsync(tokenGroups);

            // These keys must match the literal group names that GetTokenGroups returns below; a
            // mismatch would leave a template's extra tokens out of the allowed list.
            var additionalTokenGroups = new Dictionary<string, IEnumerable<string>>
            {
                {
                    "Help Desk tokens", 
                    new[]
                    {
                        "%HelpDesk.TicketId%",
						"%HelpDesk.TicketSubject%",
						"%HelpDesk.TicketUrl%",
						"%HelpDesk.TicketConversation%",
						"%HelpDesk.TicketAssignedBy%",
						"%HelpDesk.TicketDepartment%"
                    }
                },
                {
                    "Price Match tokens",
                    new[]
                    {
                        "%PriceMatch.Id%",
                        "%PriceMatch.PriceMatch.Url%",
                        "%PriceMatch.Discount%",
                        "%PriceMatch.DiscountEndDate%",
                        "%PriceMatch.AdditionalInformation%"
                    }
                }
            };

            // Example: tokenGroups holding only "Price Match tokens" keeps the five PriceMatch
            // entries, and a list with neither key keeps none. Distinct removes repeats only among
            // these extra tokens.
            var additionalAllowedTokens = additionalTokenGroups.Where(x => tokenGroups == null || tokenGroups.Contains(x.Key))
                    .SelectMany(x => x.Value)
                    .ToList()
                    .Distinct();

            // Concat keeps the base tokens first and does not deduplicate across the two lists.
            return baseAllowedTokens.Concat(additionalAllowedTokens);
        }

        /// <summary>
        /// Returns the token groups that apply to a template; both arrays are built again on each
        /// call.
        /// </summary>
        public override IEnumerable<string> GetTokenGroups(MessageTemplate messageTemplate)
        {
            // Used for the six HelpDesk templates below: store and customer tokens plus the Help
            // Desk group, with no product tokens.
            var invoiceTokenGroups = new[]
            {
                TokenGroupNames.StoreTokens, 
                TokenGroupNames.CustomerTokens, 
                "Help Desk tokens",
            };

            // Used for the four PriceMatch templates: product tokens alongside the store and
            // customer ones, plus the Price Match group.
            var priceMatchTokenGroups = new[]
            {
                TokenGroupNames.StoreTokens,
                TokenGroupNames.CustomerTokens,
                TokenGroupNames.ProductTokens,
                "Price Match tokens",
            };

            // Matching is exact and case-sensitive on the full template name, so a renamed
            // template falls through to the base groups and loses its extra tokens.
            switch (messageTemplate.Name)
            {
                case "HelpDesk.Customer.NewTicketSubmittedNotification":
                case "HelpDesk.Customer.TicketClosedAutomaticallyNotification":
                case "HelpDesk.Customer.TicketReplyNotification":
                case "HelpDesk.StoreOwner.NewTicketSubmittedNotification":
                case "HelpDesk.StoreOwner.TicketAssignedNotification":
                case "HelpDesk.TicketDepartmentStaff.NewTicketSubmittedNotification":
                    return invoiceTokenGroups;

                case "PriceMatch.Customer.ApprovedRequestNotification":
                case "PriceMatch.Customer.DeniedRequestNotification":
                case "PriceMatch.StoreOwner.NewAutoApprovedRequestNotification":
                case "PriceMatch.StoreOwner.NewRequestNotification":
                    return priceMatchTokenGroups;

                default:
                    // Every other template, including the ones the base provider knows, gets the
                    // base groups unchanged.
                    return base.GetTokenGroups(messageTemplate);
            }
        }
    }
}
