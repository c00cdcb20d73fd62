// Stand-in for the host platform: the public models, model factories, address validator and
// shopping cart controller of the cart and checkout pages, computed from the checkout services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Shipping;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Html;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Services.Seo;
using Nop.Services.Shipping;
using Nop.Services.Tax;
using Nop.Web.Factories;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Checkout;
using Nop.Web.Models.Common;
using Nop.Web.Models.ShoppingCart;

namespace Nop.Web.Models.Common
{
    public partial record AddressModel : BaseNopEntityModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool CompanyEnabled { get; set; }
        public bool CompanyRequired { get; set; }
        public string Company { get; set; }
        public bool CountryEnabled { get; set; }
        public int? CountryId { get; set; }
        public string CountryName { get; set; }
        public bool StateProvinceEnabled { get; set; }
        public int? StateProvinceId { get; set; }
        public string StateProvinceName { get; set; }
        public bool CountyEnabled { get; set; }
        public bool CountyRequired { get; set; }
        public string County { get; set; }
        public bool CityEnabled { get; set; }
        public bool CityRequired { get; set; }
        public string City { get; set; }
        public bool StreetAddressEnabled { get; set; }
        public bool StreetAddressRequired { get; set; }
        public string Address1 { get; set; }
        public bool StreetAddress2Enabled { get; set; }
        public bool StreetAddress2Required { get; set; }
        public string Address2 { get; set; }
        public bool ZipPostalCodeEnabled { get; set; }
        public bool ZipPostalCodeRequired { get; set; }
        public string ZipPostalCode { get; set; }
        public bool PhoneEnabled { get; set; }
        public bool PhoneRequired { get; set; }
        public string PhoneNumber { get; set; }
        public bool FaxEnabled { get; set; }
        public bool FaxRequired { get; set; }
        public string FaxNumber { get; set; }
        public IList<SelectListItem> AvailableCountries { get; set; } = new List<SelectListItem>();
        public IList<SelectListItem> AvailableStates { get; set; } = new List<SelectListItem>();
    }
}

namespace Nop.Web.Models.Checkout
{
    public partial record CheckoutShippingMethodModel : BaseNopModel
    {
        public IList<ShippingMethodModel> ShippingMethods { get; set; } = new List<ShippingMethodModel>();
        public IList<string> Warnings { get; set; } = new List<string>();

        public partial record ShippingMethodModel : BaseNopModel
        {
            public string ShippingRateComputationMethodSystemName { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Fee { get; set; }
            public decimal Rate { get; set; }
            public bool Selected { get; set; }
            public ShippingOption ShippingOption { get; set; }
        }
    }

    public partial record CheckoutPaymentMethodModel : BaseNopModel
    {
        public IList<PaymentMethodModel> PaymentMethods { get; set; } = new List<PaymentMethodModel>();
        public bool DisplayRewardPoints { get; set; }
        public int RewardPointsBalance { get; set; }
        public int RewardPointsToUse { get; set; }
        public string RewardPointsToUseAmount { get; set; }
        public bool UseRewardPoints { get; set; }

        public partial record PaymentMethodModel : BaseNopModel
        {
            public string PaymentMethodSystemName { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Fee { get; set; }
            public bool Selected { get; set; }
            public string LogoUrl { get; set; }
        }
    }

    public partial record CheckoutPickupPointModel : BaseNopModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProviderSystemName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public string ZipPostalCode { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string PickupFee { get; set; }
        public string OpeningHours { get; set; }
    }

    public partial record CheckoutBillingAddressModel : BaseNopModel
    {
        public IList<AddressModel> ExistingAddresses { get; set; } = new List<AddressModel>();
        public AddressModel BillingNewAddress { get; set; } = new();
    }

    public partial record CheckoutPaymentInfoModel : BaseNopModel
    {
        public string PaymentViewComponentName { get; set; }
        public bool DisplayOrderTotals { get; set; }
    }
}

namespace Nop.Web.Models.ShoppingCart
{
    public partial record ShoppingCartModel : BaseNopModel
    {
        public bool IsEditable { get; set; }
        public IList<ShoppingCartItemModel> Items { get; set; } = new List<ShoppingCartItemModel>();
        public IList<CheckoutAttributeModel> CheckoutAttributes { get; set; } = new List<CheckoutAttributeModel>();
        public IList<string> Warnings { get; set; } = new List<string>();
        public DiscountBoxModel DiscountBox { get; set; } = new();
        public GiftCardBoxModel GiftCardBox { get; set; } = new();

        public partial record ShoppingCartItemModel : BaseNopEntityModel
        {
            public int ProductId { get; set; }
            public string ProductName { get; set; }
            public string ProductSeName { get; set; }
            public string UnitPrice { get; set; }
            public string SubTotal { get; set; }
            public int Quantity { get; set; }
            public IList<string> Warnings { get; set; } = new List<string>();
        }

        public partial record CheckoutAttributeModel : BaseNopEntityModel
        {
            public string Name { get; set; }
            public bool IsRequired { get; set; }
            public AttributeControlType AttributeControlType { get; set; }
            public IList<CheckoutAttributeValueModel> Values { get; set; } = new List<CheckoutAttributeValueModel>();
        }

        public partial record CheckoutAttributeValueModel : BaseNopEntityModel
        {
            public string Name { get; set; }
            public string PriceAdjustment { get; set; }
            public bool IsPreSelected { get; set; }
        }

        public partial record DiscountBoxModel : BaseNopModel
        {
            public IList<DiscountInfoModel> AppliedDiscountsWithCodes { get; set; } = new List<DiscountInfoModel>();
            public bool Display { get; set; }
            public IList<string> Messages { get; set; } = new List<string>();
            public bool IsApplied { get; set; }

            public partial record DiscountInfoModel : BaseNopEntityModel
            {
                public string CouponCode { get; set; }
            }
        }

        public partial record GiftCardBoxModel : BaseNopModel
        {
            public bool Display { get; set; }
            public string Message { get; set; }
            public bool IsApplied { get; set; }
        }
    }

    public partial record OrderTotalsModel : BaseNopModel
    {
        public bool IsEditable { get; set; }
        public string SubTotal { get; set; }
        public string OrderTotalDiscount { get; set; }
        public bool RequiresShipping { get; set; }
        public string Shipping { get; set; }
        public string SelectedShippingMethod { get; set; }
        public string PaymentMethodAdditionalFee { get; set; }
        public string Tax { get; set; }
        public IList<GiftCard> GiftCards { get; set; } = new List<GiftCard>();
        public int RedeemedRewardPoints { get; set; }
        public string RedeemedRewardPointsAmount { get; set; }
        public string OrderTotal { get; set; }

        public partial record GiftCard : BaseNopEntityModel
        {
            public string CouponCode { get; set; }
            public string Amount { get; set; }
            public string Remaining { get; set; }
        }
    }

    public partial record EstimateShippingModel : BaseNopModel
    {
        public bool Enabled { get; set; }
        public int? CountryId { get; set; }
        public int? StateProvinceId { get; set; }
        public string ZipPostalCode { get; set; }
        public IList<SelectListItem> AvailableCountries { get; set; } = new List<SelectListItem>();
    }

    public partial record EstimateShippingResultModel : BaseNopModel
    {
        public IList<ShippingOptionModel> ShippingOptions { get; set; } = new List<ShippingOptionModel>();
        public bool Success => !Errors.Any();
        public IList<string> Errors { get; set; } = new List<string>();

        public partial record ShippingOptionModel : BaseNopModel
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Price { get; set; }
            public decimal Rate { get; set; }
            public bool Selected { get; set; }
        }
    }
}


namespace Nop.Services.Orders
{
    /// <summary>
    /// Only drop-down lists, radio lists and check boxes count as having values in this stub.
    /// nopCommerce's version treats every control type except text boxes, multiline text boxes,
    /// date pickers and file uploads as having values, so color squares, image squares and
    /// read-only check boxes also count there.
    /// </summary>
    public static class CheckoutAttributeExtensions
    {
        /// <summary>Lists, radio buttons and check boxes have values to choose from.</summary>
        public static bool ShouldHaveValues(this CheckoutAttribute attribute) =>
            attribute.AttributeControlType is AttributeControlType.DropdownList or AttributeControlType.RadioList or AttributeControlType.Checkboxes;
    }
}

namespace Nop.Services.Messages
{
    public interface IWorkflowMessageService
    {
        Task<IList<int>> SendNewVatSubmittedStoreOwnerNotificationAsync(Customer customer, string vatName, string vatAddress, int languageId);
    }

    /// <summary>Queues nothing: the stand-in has no message templates or e-mail accounts.</summary>
    public class WorkflowMessageService : IWorkflowMessageService
    {
        /// <summary>
        /// nopCommerce's service loads the store owner's message template and queues an e-mail,
        /// returning the ids of the queued e-mails. This stub always returns an empty list and
        /// ignores every argument.
        /// </summary>
        public Task<IList<int>> SendNewVatSubmittedStoreOwnerNotificationAsync(Customer customer, string vatName, string vatAddress, int languageId) =>
            Task.FromResult<IList<int>>(new List<int>());
    }

    public interface INotificationService { }
}

namespace Nop.Services.Media { public interface IDownloadService { } }
namespace Nop.Services.Catalog { public interface IProductAttributeParser { } }

namespace Nop.Web.Extensions
{
    public static class MappingExtensions
    {
        public static Address ToEntity(this AddressModel model) => new()
        {
            Id = model.Id, FirstName = model.FirstName, LastName = model.LastName, Email = model.Email, Company = model.Company,
            CountryId = model.CountryId, StateProvinceId = model.StateProvinceId, County = model.County, City = model.City,
            Address1 = model.Address1, Address2 = model.Address2, ZipPostalCode = model.ZipPostalCode, PhoneNumber = model.PhoneNumber, FaxNumber = model.FaxNumber
        };
    }
}

namespace Nop.Web.Validators.Common
{
    /// <summary>The fields the address settings require, the e-mail's form, and a state where the country has states.</summary>
    public class AddressValidator : AbstractValidator<AddressModel>
    {
        public AddressValidator(ILocalizationService localizationService, IStateProvinceService stateProvinceService, AddressSettings addressSettings, CustomerSettings customerSettings)
        {
            string Text(string key) => localizationService.GetResourceAsync(key).Result;
            RuleFor(x => x.FirstName).NotEmpty().WithMessage(Text("Address.Fields.FirstName.Required"));
            RuleFor(x => x.LastName).NotEmpty().WithMessage(Text("Address.Fields.LastName.Required"));
            RuleFor(x => x.Email).NotEmpty().WithMessage(Text("Address.Fields.Email.Required"));
            RuleFor(x => x.Email).EmailAddress().WithMessage(Text("Common.WrongEmail"));
            if (addressSettings.CountryEnabled)
                RuleFor(x => x.CountryId).Must(id => (id ?? 0) != 0).WithMessage(Text("Address.Fields.Country.Required"));
            if (addressSettings.CountryEnabled && addressSettings.StateProvinceEnabled)
                RuleFor(x => x.StateProvinceId).Must((x, id) => stateProvinceService.GetStateProvincesByCountryIdAsync(x.CountryId ?? 0).Result.Count == 0 || (id ?? 0) != 0)
                    .WithMessage(Text("Address.Fields.StateProvince.Required"));
            if (addressSettings.CompanyRequired && addressSettings.CompanyEnabled)
                RuleFor(x => x.Company).NotEmpty().WithMessage(Text("Account.Fields.Company.Required"));
            if (addressSettings.StreetAddressRequired && addressSettings.StreetAddressEnabled)
                RuleFor(x => x.Address1).NotEmpty().WithMessage(Text("Account.Fields.StreetAddress.Required"));
            if (addressSettings.StreetAddress2Required && addressSettings.StreetAddress2Enabled)
                RuleFor(x => x.Address2).NotEmpty().WithMessage(Text("Account.Fields.StreetAddress2.Required"));
            if (addressSettings.ZipPostalCodeRequired && addressSettings.ZipPostalCodeEnabled)
                RuleFor(x => x.ZipPostalCode).NotEmpty().WithMessage(Text("Account.Fields.ZipPostalCode.Required"));
            if (addressSettings.CountyRequired && addressSettings.CountyEnabled)
                RuleFor(x => x.County).NotEmpty().WithMessage(Text("Account.Fields.County.Required"));
            if (addressSettings.CityRequired && addressSettings.CityEnabled)
                RuleFor(x => x.City).NotEmpty().WithMessage(Text("Account.Fields.City.Required"));
            if (addressSettings.PhoneRequired && addressSettings.PhoneEnabled)
                RuleFor(x => x.PhoneNumber).NotEmpty().WithMessage(Text("Account.Fields.Phone.Required"));
            if (addressSettings.FaxRequired && addressSettings.FaxEnabled)
                RuleFor(x => x.FaxNumber).NotEmpty().WithMessage(Text("Account.Fields.Fax.Required"));
        }
    }
}

namespace Nop.Web.Factories
{
    public interface IAddressModelFactory
    {
        Task PrepareAddressModelAsync(AddressModel model, Address address, bool excludeProperties, AddressSettings addressSettings,
            Func<Task<IList<Country>>> loadCountries = null, bool prePopulateNewAddressWithCustomerFields = false, Customer customer = null, string overrideAttributesXml = "");
    }

    public interface ICheckoutModelFactory
    {
        Task<CheckoutBillingAddressModel> PrepareBillingAddressModelAsync(IList<ShoppingCartItem> cart, int? selectedCountryId = null,
            bool prePopulateNewAddressWithCustomerFields = false, string overrideAttributesXml = "");
        Task<CheckoutShippingMethodModel> PrepareShippingMethodModelAsync(IList<ShoppingCartItem> cart, Address shippingAddress);
        Task<CheckoutPaymentInfoModel> PreparePaymentInfoModelAsync(IPaymentMethod paymentMethod);
    }

    public interface IShoppingCartModelFactory
    {
        Task<ShoppingCartModel> PrepareShoppingCartModelAsync(ShoppingCartModel model, IList<ShoppingCartItem> cart, bool isEditable = true,
            bool validateCheckoutAttributes = false, bool prepareAndDisplayOrderReviewData = false);
        Task<OrderTotalsModel> PrepareOrderTotalsModelAsync(IList<ShoppingCartItem> cart, bool isEditable);
        Task<EstimateShippingModel> PrepareEstimateShippingModelAsync(IList<ShoppingCartItem> cart, bool setEstimateShippingDefaultAddress = true);
        Task<EstimateShippingResultModel> PrepareEstimateShippingResultModelAsync(IList<ShoppingCartItem> cart, EstimateShippingModel request, bool cacheOfferedShippingOptions);
    }

    /// <summary>The models of the cart and checkout pages, from the checkout services.</summary>
    public class CheckoutModelFactory : IAddressModelFactory, ICheckoutModelFactory, IShoppingCartModelFactory
    {
        private readonly ICountryService _countryService;
        private readonly IStateProvinceService _stateProvinceService;
        private readonly ICustomerService _customerService;
        private readonly IShippingService _shippingService;
        private readonly IShoppingCartService _shoppingCartService;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly IPriceFormatter _priceFormatter;
        private readonly IProductService _productService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly ICheckoutAttributeService _checkoutAttributeService;
        private readonly IGiftCardService _giftCardService;
        private readonly IDiscountService _discountService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly AddressSettings _addressSettings;
        private readonly ShippingSettings _shippingSettings;

        public CheckoutModelFactory(ICountryService countryService, IStateProvinceService stateProvinceService, ICustomerService customerService,
            IShippingService shippingService, IShoppingCartService shoppingCartService, IOrderTotalCalculationService orderTotalCalculationService,
            IPriceFormatter priceFormatter, IProductService productService, IUrlRecordService urlRecordService, IGenericAttributeService genericAttributeService,
            ICheckoutAttributeService checkoutAttributeService, IGiftCardService giftCardService, IDiscountService discountService, IWorkContext workContext,
            IStoreContext storeContext, AddressSettings addressSettings, ShippingSettings shippingSettings)
        {
            _countryService = countryService;
            _stateProvinceService = stateProvinceService;
            _customerService = customerService;
            _shippingService = shippingService;
            _shoppingCartService = shoppingCartService;
            _orderTotalCalculationService = orderTotalCalculationService;
            _priceFormatter = priceFormatter;
            _productService = productService;
            _urlRecordService = urlRecordService;
            _genericAttributeService = genericAttributeService;
            _checkoutAttributeService = checkoutAttributeService;
            _giftCardService = giftCardService;
            _discountService = discountService;
            _workContext = workContext;
            _storeContext = storeContext;
            _addressSettings = addressSettings;
            _shippingSettings = shippingSettings;
        }

        /// <summary>
        /// overrideAttributesXml is accepted but never read here. nopCommerce uses it to fill in
        /// the custom address attributes.
        /// </summary>
        public async Task PrepareAddressModelAsync(AddressModel model, Address address, bool excludeProperties, AddressSettings addressSettings,
            Func<Task<IList<Country>>> loadCountries = null, bool prePopulateNewAddressWithCustomerFields = false, Customer customer = null, string overrideAttributesXml = "")
        {
            if (!excludeProperties && address != null)
            {
                model.Id = address.Id;
                model.FirstName = address.FirstName;
                model.LastName = address.LastName;
                model.Email = address.Email;
                model.Company = address.Company;
                model.CountryId = address.CountryId;
                model.CountryName = (await _countryService.GetCountryByAddressAsync(address))?.Name;
                model.StateProvinceId = address.StateProvinceId;
                model.StateProvinceName = address.StateProvinceId is int stateId ? (await _stateProvinceService.GetStateProvinceByIdAsync(stateId))?.Name : null;
                model.County = address.County;
                model.City = address.City;
                model.Address1 = address.Address1;
                model.Address2 = address.Address2;
                model.ZipPostalCode = address.ZipPostalCode;
                model.PhoneNumber = address.PhoneNumber;
                model.FaxNumber = address.FaxNumber;
            }
            else if (prePopulateNewAddressWithCustomerFields && customer != null)
            {
                model.Email = customer.Email;
                model.FirstName = customer.FirstName;
                model.LastName = customer.LastName;
            }
            model.CompanyEnabled = addressSettings.CompanyEnabled;
            model.CompanyRequired = addressSettings.CompanyRequired;
            model.StreetAddressEnabled = addressSettings.StreetAddressEnabled;
            model.StreetAddressRequired = addressSettings.StreetAddressRequired;
            model.StreetAddress2Enabled = addressSettings.StreetAddress2Enabled;
            model.StreetAddress2Required = addressSettings.StreetAddress2Required;
            model.ZipPostalCodeEnabled = addressSettings.ZipPostalCodeEnabled;
            model.ZipPostalCodeRequired = addressSettings.ZipPostalCodeRequired;
            model.CityEnabled = addressSettings.CityEnabled;
            model.CityRequired = addressSettings.CityRequired;
            model.CountyEnabled = addressSettings.CountyEnabled;
            model.CountyRequired = addressSettings.CountyRequired;
            model.CountryEnabled = addressSettings.CountryEnabled;
            model.StateProvinceEnabled = addressSettings.StateProvinceEnabled;
            model.PhoneEnabled = addressSettings.PhoneEnabled;
            model.PhoneRequired = addressSettings.PhoneRequired;
            model.FaxEnabled = addressSettings.FaxEnabled;
            model.FaxRequired = addressSettings.FaxRequired;
            // Only the countries and states themselves are listed here. nopCommerce also puts a
            // first item with value "0" in each list: a "select country" prompt, and either a
            // "select state" prompt or an "other" item when the country has no states.
            if (addressSettings.CountryEnabled && loadCountries != null)
            {
                foreach (var country in await loadCountries())
                    model.AvailableCountries.Add(new SelectListItem { Text = country.Name, Value = country.Id.ToString(), Selected = country.Id == model.CountryId });
                if (addressSettings.StateProvinceEnabled)
                    foreach (var state in await _stateProvinceService.GetStateProvincesByCountryIdAsync(model.CountryId ?? 0))
                        model.AvailableStates.Add(new SelectListItem { Text = state.Name, Value = state.Id.ToString(), Selected = state.Id == model.StateProvinceId });
            }
        }

        public async Task<CheckoutBillingAddressModel> PrepareBillingAddressModelAsync(IList<ShoppingCartItem> cart, int? selectedCountryId = null,
            bool prePopulateNewAddressWithCustomerFields = false, string overrideAttributesXml = "")
        {
            var model = new CheckoutBillingAddressModel();
            var customer = await _workContext.GetCurrentCustomerAsync();
            foreach (var address in await _customerService.GetAddressesByCustomerIdAsync(customer.Id))
            {
                if (await _countryService.GetCountryByAddressAsync(address) is Country country && !country.AllowsBilling)
                    continue;
                var addressModel = new AddressModel();
                await PrepareAddressModelAsync(addressModel, address, false, _addressSettings);
                model.ExistingAddresses.Add(addressModel);
            }
            model.BillingNewAddress.CountryId = selectedCountryId;
            await PrepareAddressModelAsync(model.BillingNewAddress, null, false, _addressSettings,
                async () => await _countryService.GetAllCountriesForBillingAsync(), prePopulateNewAddressWithCustomerFields, customer, overrideAttributesXml);
            return model;
        }

        public async Task<CheckoutShippingMethodModel> PrepareShippingMethodModelAsync(IList<ShoppingCartItem> cart, Address shippingAddress)
        {
            var model = new CheckoutShippingMethodModel();
            var customer = await _workContext.GetCurrentCustomerAsync();
            var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
            var response = await _shippingService.GetShippingOptionsAsync(cart, shippingAddress, customer, storeId: storeId);
            if (!response.Success)
            {
                foreach (var error in response.Errors)
                    model.Warnings.Add(error);
                return model;
            }
            await _genericAttributeService.SaveAttributeAsync(customer, NopCustomerDefaults.OfferedShippingOptionsAttribute, response.ShippingOptions.ToList(), storeId);
            var selected = await _genericAttributeService.GetAttributeAsync<ShippingOption>(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, storeId);
            // Fee is option.Rate formatted as it stands. nopCommerce first adjusts the rate
            // through the order total calculation service, applies shipping tax, and converts it
            // to the working currency before formatting.
            foreach (var option in response.ShippingOptions)
                model.ShippingMethods.Add(new CheckoutShippingMethodModel.ShippingMethodModel
                {
                    Name = option.Name,
                    Description = option.Description,
                    ShippingRateComputationMethodSystemName = option.ShippingRateComputationMethodSystemName,
                    ShippingOption = option,
                    Rate = option.Rate,
                    Fee = await _priceFormatter.FormatShippingPriceAsync(option.Rate, true),
                    Selected = selected != null && selected.Name == option.Name && selected.ShippingRateComputationMethodSystemName == option.ShippingRateComputationMethodSystemName
                });
            if (model.ShippingMethods.Any() && !model.ShippingMethods.Any(m => m.Selected))
                model.ShippingMethods[0].Selected = true;
            return model;
        }

        /// <summary>
        /// DisplayOrderTotals stays false in this stub. nopCommerce sets it from the order setting
        /// that shows order totals on the payment info step of one-page checkout.
        /// </summary>
        public Task<CheckoutPaymentInfoModel> PreparePaymentInfoModelAsync(IPaymentMethod paymentMethod) =>
            Task.FromResult(new CheckoutPaymentInfoModel { PaymentViewComponentName = paymentMethod.GetPublicViewComponentName() });

        public async Task<ShoppingCartModel> PrepareShoppingCartModelAsync(ShoppingCartModel model, IList<ShoppingCartItem> cart, bool isEditable = true,
            bool validateCheckoutAttributes = false, bool prepareAndDisplayOrderReviewData = false)
        {
            var customer = await _workContext.GetCurrentCustomerAsync();
            var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
            model.IsEditable = isEditable;
            // Unit price and subtotal come from product.Price, with price 0 when the product is
            // missing, so 2 of a 5.00 product show 10.00. nopCommerce computes the prices with
            // discounts, tax and currency applied, fills picture and attribute data, and sets
            // warnings for each line; here an item's Warnings list stays empty.
            foreach (var item in cart)
            {
                var product = await _productService.GetProductByIdAsync(item.ProductId);
                model.Items.Add(new ShoppingCartModel.ShoppingCartItemModel
                {
                    Id = item.Id,
                    ProductId = item.ProductId,
                    ProductName = product?.Name,
                    ProductSeName = product == null ? null : await _urlRecordService.GetSeNameAsync(product),
                    Quantity = item.Quantity,
                    UnitPrice = await _priceFormatter.FormatPriceAsync(product?.Price ?? 0),
                    SubTotal = await _priceFormatter.FormatPriceAsync((product?.Price ?? 0) * item.Quantity)
                });
            }
            var checkoutAttributesXml = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CheckoutAttributes, storeId);
            if (validateCheckoutAttributes)
                foreach (var warning in await _shoppingCartService.GetShoppingCartWarningsAsync(cart, checkoutAttributesXml, true))
                    model.Warnings.Add(warning);
            var selected = AttributesXml.Parse(checkoutAttributesXml, "CheckoutAttribute");
            foreach (var attribute in await _checkoutAttributeService.GetAllCheckoutAttributesAsync(storeId, !await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart)))
            {
                var attributeModel = new ShoppingCartModel.CheckoutAttributeModel
                {
                    Id = attribute.Id, Name = attribute.Name, IsRequired = attribute.IsRequired, AttributeControlType = attribute.AttributeControlType
                };
                foreach (var value in await _checkoutAttributeService.GetCheckoutAttributeValuesAsync(attribute.Id))
                    attributeModel.Values.Add(new ShoppingCartModel.CheckoutAttributeValueModel
                    {
                        Id = value.Id, Name = value.Name, PriceAdjustment = await _priceFormatter.FormatPriceAsync(value.PriceAdjustment),
                        IsPreSelected = selected.Any(s => s.Id == attribute.Id && s.Value == value.Id.ToString())
                    });
                model.CheckoutAttributes.Add(attributeModel);
            }
            // Both boxes are always shown here. nopCommerce shows them only when the cart settings
            // ShowDiscountBox and ShowGiftCardBox are on.
            model.DiscountBox.Display = true;
            foreach (var code in await _customerService.ParseAppliedDiscountCouponCodesAsync(customer))
                foreach (var discount in await _discountService.GetAllDiscountsAsync(couponCode: code))
                    model.DiscountBox.AppliedDiscountsWithCodes.Add(new ShoppingCartModel.DiscountBoxModel.DiscountInfoModel { Id = discount.Id, CouponCode = code });
            model.GiftCardBox.Display = true;
            return model;
        }

        public async Task<OrderTotalsModel> PrepareOrderTotalsModelAsync(IList<ShoppingCartItem> cart, bool isEditable)
        {
            var model = new OrderTotalsModel { IsEditable = isEditable };
            if (!cart.Any())
                return model;
            var totals = await _orderTotalCalculationService.GetCartTotalsAsync(cart);
            model.SubTotal = await _priceFormatter.FormatPriceAsync(totals.SubTotal);
            if (totals.Discount > 0)
                model.OrderTotalDiscount = await _priceFormatter.FormatPriceAsync(-totals.Discount);
            model.RequiresShipping = await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart);
            if (model.RequiresShipping && totals.Shipping.HasValue)
            {
                model.Shipping = await _priceFormatter.FormatShippingPriceAsync(totals.Shipping.Value, true);
                model.SelectedShippingMethod = (await _genericAttributeService.GetAttributeAsync<ShippingOption>(await _workContext.GetCurrentCustomerAsync(),
                    NopCustomerDefaults.SelectedShippingOptionAttribute, (await _storeContext.GetCurrentStoreAsync()).Id))?.Name;
            }
            if (totals.PaymentFee > 0)
                model.PaymentMethodAdditionalFee = await _priceFormatter.FormatPaymentMethodAdditionalFeeAsync(totals.PaymentFee, true);
            // Tax is always a formatted zero in this stub. nopCommerce takes the tax from the
            // order total calculation and can hide it or list separate rates, depending on the tax
            // settings.
            model.Tax = await _priceFormatter.FormatPriceAsync(0);
            foreach (var giftCard in totals.AppliedGiftCards)
                model.GiftCards.Add(new OrderTotalsModel.GiftCard
                {
                    Id = giftCard.GiftCard.Id, CouponCode = giftCard.GiftCard.GiftCardCouponCode,
                    Amount = await _priceFormatter.FormatPriceAsync(-giftCard.AmountCanBeUsed),
                    Remaining = await _priceFormatter.FormatPriceAsync(await _giftCardService.GetGiftCardRemainingAmountAsync(giftCard.GiftCard) - giftCard.AmountCanBeUsed)
                });
            model.RedeemedRewardPoints = totals.RedeemedRewardPoints;
            if (totals.RedeemedRewardPointsAmount > 0)
                model.RedeemedRewardPointsAmount = await _priceFormatter.FormatPriceAsync(-totals.RedeemedRewardPointsAmount);
            if (totals.Total.HasValue)
                model.OrderTotal = await _priceFormatter.FormatPriceAsync(totals.Total.Value);
            return model;
        }

        public async Task<EstimateShippingModel> PrepareEstimateShippingModelAsync(IList<ShoppingCartItem> cart, bool setEstimateShippingDefaultAddress = true)
        {
            var model = new EstimateShippingModel { Enabled = cart.Any() && _shippingSettings.EstimateShippingCartPageEnabled && await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart) };
            if (setEstimateShippingDefaultAddress && await _customerService.GetCustomerShippingAddressAsync(await _workContext.GetCurrentCustomerAsync()) is Address address)
            {
                model.CountryId = address.CountryId;
                model.StateProvinceId = address.StateProvinceId;
                model.ZipPostalCode = address.ZipPostalCode;
            }
            foreach (var country in await _countryService.GetAllCountriesForShippingAsync())
                model.AvailableCountries.Add(new SelectListItem { Text = country.Name, Value = country.Id.ToString(), Selected = country.Id == model.CountryId });
            return model;
        }

        /// <summary>
        /// cacheOfferedShippingOptions is never read here, so the offered options are not saved on
        /// the customer; nopCommerce saves them when it is true. Prices are the raw rates, with no
        /// tax or currency conversion applied.
        /// </summary>
        public async Task<EstimateShippingResultModel> PrepareEstimateShippingResultModelAsync(IList<ShoppingCartItem> cart, EstimateShippingModel request, bool cacheOfferedShippingOptions)
        {
            var model = new EstimateShippingResultModel();
            var address = new Address { CountryId = request.CountryId, StateProvinceId = request.StateProvinceId, ZipPostalCode = request.ZipPostalCode };
            var response = await _shippingService.GetShippingOptionsAsync(cart, address, await _workContext.GetCurrentCustomerAsync(), storeId: (await _storeContext.GetCurrentStoreAsync()).Id);
            foreach (var error in response.Errors)
                model.Errors.Add(error);
            foreach (var option in response.ShippingOptions)
                model.ShippingOptions.Add(new EstimateShippingResultModel.ShippingOptionModel
                {
                    Name = option.Name, Description = option.Description, Rate = option.Rate, Price = await _priceFormatter.FormatShippingPriceAsync(option.Rate, true)
                });
            return model;
        }
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract partial class BaseController
    {
        /// <summary>Renders a partial view of this controller to text.</summary>
        protected virtual async Task<string> RenderPartialViewToStringAsync(string viewName, object model)
        {
            ViewData.Model = model;
            var viewEngine = HttpContext.RequestServices.GetRequiredService<ICompositeViewEngine>();
            var result = viewEngine.FindView(ControllerContext, viewName, false);
            if (!result.Success)
                throw new InvalidOperationException($"The view {viewName} was not found");
            await using var writer = new StringWriter();
            var viewContext = new ViewContext(ControllerContext, result.View, ViewData, TempData, writer, new HtmlHelperOptions());
            await result.View.RenderAsync(viewContext);
            return writer.GetStringBuilder().ToString();
        }
    }
}

namespace Nop.Web.Framework
{
    public partial class WebHelper
    {
        /// <summary>
        /// Any status from 300 to 399 counts as a redirect in this stub. nopCommerce's WebHelper
        /// counts only 301 and 302.
        /// </summary>
        public bool IsRequestBeingRedirected => _httpContextAccessor?.HttpContext?.Response is HttpResponse response && response.StatusCode is >= 300 and < 400;

        public bool IsPostBeingDone => _httpContextAccessor?.HttpContext?.Items["nop.IsPOSTBeingDone"] is true;
    }
}

namespace Nop.Core
{
    public partial interface IWebHelper
    {
        bool IsRequestBeingRedirected { get; }
        bool IsPostBeingDone { get; }
    }
}

namespace Nop.Web.Controllers
{
    /// <summary>The cart page; its constructor takes what the host's cart controller takes.</summary>
    public class ShoppingCartController : BasePublicController
    {
        private readonly IShoppingCartService _shoppingCartService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ICheckoutAttributeParser _checkoutAttributeParser;
        private readonly ICheckoutAttributeService _checkoutAttributeService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly IShoppingCartModelFactory _shoppingCartModelFactory;

        public ShoppingCartController(IShoppingCartService shoppingCartService, IProductService productService, IWorkContext workContext, IStoreContext storeContext)
        {
            _shoppingCartService = shoppingCartService;
            _productService = productService;
            _workContext = workContext;
            _storeContext = storeContext;
        }

        protected ShoppingCartController(CaptchaSettings captchaSettings, CustomerSettings customerSettings, ICheckoutAttributeParser checkoutAttributeParser,
            ICheckoutAttributeService checkoutAttributeService, ICurrencyService currencyService, Nop.Services.Logging.ICustomerActivityService customerActivityService,
            ICustomerService customerService, IDiscountService discountService, IDownloadService downloadService, IGenericAttributeService genericAttributeService,
            IGiftCardService giftCardService, IHtmlFormatter htmlFormatter, ILocalizationService localizationService, INopFileProvider fileProvider,
            INotificationService notificationService, IPermissionService permissionService, IPictureService pictureService, IPriceFormatter priceFormatter,
            IProductAttributeParser productAttributeParser, IProductAttributeService productAttributeService, IProductService productService,
            IShippingService shippingService, IShoppingCartModelFactory shoppingCartModelFactory, IShoppingCartService shoppingCartService,
            IStaticCacheManager staticCacheManager, IStoreContext storeContext, ITaxService taxService, IUrlRecordService urlRecordService, IWebHelper webHelper,
            IWorkContext workContext, IWorkflowMessageService workflowMessageService, MediaSettings mediaSettings, OrderSettings orderSettings,
            ShoppingCartSettings shoppingCartSettings, ShippingSettings shippingSettings)
            : this(shoppingCartService, productService, workContext, storeContext)
        {
            _checkoutAttributeParser = checkoutAttributeParser;
            _checkoutAttributeService = checkoutAttributeService;
            _genericAttributeService = genericAttributeService;
            _shoppingCartModelFactory = shoppingCartModelFactory;
        }

        /// <summary>
        /// The view gets a list of item and product pairs, where a product can be null.
        /// nopCommerce's Cart action gives its view a ShoppingCartModel built by the cart model
        /// factory.
        /// </summary>
        public async Task<IActionResult> Cart()
        {
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            var lines = new List<(ShoppingCartItem Item, Product Product)>();
            foreach (var item in cart)
                lines.Add((item, await _productService.GetProductByIdAsync(item.ProductId)));
            return View(lines);
        }

        /// <summary>
        /// A new cart line is inserted each time, with the quantity raised to at least 1 and no
        /// other checks. nopCommerce adds through the cart service's AddToCartAsync, which checks
        /// cart warnings and raises the quantity of a matching existing line instead of adding a
        /// second one.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddProductToCart(int productId, int quantity = 1)
        {
            var product = await _productService.GetProductByIdAsync(productId);
            if (product == null)
                return NotFound();
            await _shoppingCartService.InsertShoppingCartItemAsync(new ShoppingCartItem
            {
                CustomerId = (await _workContext.GetCurrentCustomerAsync()).Id,
                StoreId = (await _storeContext.GetCurrentStoreAsync()).Id,
                ProductId = productId,
                Quantity = Math.Max(quantity, 1),
                ShoppingCartType = ShoppingCartType.ShoppingCart,
                CreatedOnUtc = DateTime.UtcNow,
                UpdatedOnUtc = DateTime.UtcNow
            });
            return RedirectToRoute("ShoppingCart");
        }

        /// <summary>Saves the checkout attributes of the form ("checkout_attribute_{id}") on the customer.</summary>
        protected virtual async Task ParseAndSaveCheckoutAttributesAsync(IList<ShoppingCartItem> cart, IFormCollection form)
        {
            // Every attribute is read from one form field here. nopCommerce builds a date picker's
            // value from separate day, month and year fields, stores a file upload as its download
            // guid, and also adds the preselected values of read-only check boxes.
            var attributesXml = string.Empty;
            foreach (var attribute in await _checkoutAttributeService.GetAllCheckoutAttributesAsync((await _storeContext.GetCurrentStoreAsync()).Id,
                !await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart)))
            {
                // only the values of lists and check boxes are ids joined by commas; a text is one value
                foreach (var value in form[$"checkout_attribute_{attribute.Id}"].ToString().Split(attribute.ShouldHaveValues() ? "," : null, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    if (!attribute.ShouldHaveValues() || int.TryParse(value, out var valueId) && valueId > 0)
                        attributesXml = _checkoutAttributeParser.AddCheckoutAttribute(attributesXml, attribute, value);
            }
            await _genericAttributeService.SaveAttributeAsync(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.CheckoutAttributes,
                attributesXml, (await _storeContext.GetCurrentStoreAsync()).Id);
        }

        /// <summary>After a change of the checkout attributes: the new totals, and which conditional attributes are on or off.</summary>
        [HttpPost]
        public virtual async Task<IActionResult> CheckoutAttributeChange(IFormCollection form, bool isEditable)
        {
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            await ParseAndSaveCheckoutAttributesAsync(cart, form);
            var attributesXml = await _genericAttributeService.GetAttributeAsync<string>(await _workContext.GetCurrentCustomerAsync(), NopCustomerDefaults.CheckoutAttributes,
                (await _storeContext.GetCurrentStoreAsync()).Id);
            var enabledAttributeIds = new List<int>();
            var disabledAttributeIds = new List<int>();
            foreach (var attribute in await _checkoutAttributeService.GetAllCheckoutAttributesAsync((await _storeContext.GetCurrentStoreAsync()).Id,
                !await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart)))
            {
                var conditionMet = await _checkoutAttributeParser.IsConditionMetAsync(attribute, attributesXml);
                if (conditionMet == false)
                    disabledAttributeIds.Add(attribute.Id);
                else
                    enabledAttributeIds.Add(attribute.Id);
            }
            // nopCommerce returns the rendered order totals HTML and the formatted text of the
            // selected attributes. This stub returns the totals model object and the raw
            // attributes XML under the same keys.
            return Json(new
            {
                ordetotalssectionhtml = await _shoppingCartModelFactory.PrepareOrderTotalsModelAsync(cart, isEditable),
                selectedcheckoutattributesectionhtml = attributesXml,
                enabledattributeids = enabledAttributeIds.ToArray(),
                disabledattributeids = disabledAttributeIds.ToArray()
            });
        }
    }
}

namespace Nop.Web.Components
{
    /// <summary>The mini cart: the number of items and each line of the current customer's cart.</summary>
    public class FlyoutShoppingCartViewComponent : ViewComponent
    {
        private readonly IShoppingCartService _shoppingCartService;
        private readonly IProductService _productService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;

        public FlyoutShoppingCartViewComponent(IShoppingCartService shoppingCartService, IProductService productService, IWorkContext workContext, IStoreContext storeContext)
        {
            _shoppingCartService = shoppingCartService;
            _productService = productService;
            _workContext = workContext;
            _storeContext = storeContext;
        }

        /// <summary>
        /// The HTML is written here directly, with no setting or permission check. nopCommerce's
        /// mini cart prepares a model through a factory, renders a view, and returns empty content
        /// when the mini cart is disabled or the customer lacks permission to use the cart.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync()
        {
            var cart = await _shoppingCartService.GetShoppingCartAsync(await _workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, (await _storeContext.GetCurrentStoreAsync()).Id);
            var html = new HtmlContentBuilder();
            html.AppendHtml($"<div id=\"flyout-cart\"><span class=\"count\">{cart.Sum(i => i.Quantity)}</span><ul>");
            foreach (var item in cart)
                html.AppendHtml("<li>").Append($"{(await _productService.GetProductByIdAsync(item.ProductId))?.Name} x {item.Quantity}").AppendHtml("</li>");
            return new HtmlContentViewComponentResult(html.AppendHtml("</ul></div>"));
        }
    }

    /// <summary>The payment information part of the stand-in's own payment method: its description.</summary>
    public class PaymentStandInViewComponent : ViewComponent
    {
        private readonly IPaymentPluginManager _paymentPluginManager;

        public PaymentStandInViewComponent(IPaymentPluginManager paymentPluginManager) => _paymentPluginManager = paymentPluginManager;

        public async Task<IViewComponentResult> InvokeAsync() =>
            Content(await (await _paymentPluginManager.LoadPluginBySystemNameAsync(StandInPaymentMethod.SystemName)).GetPaymentMethodDescriptionAsync());
    }
}

namespace Nop.Services
{
    public static class CheckoutWebHostServices
    {
        /// <summary>Registers the checkout's model factories and the services of the store pages.</summary>
        public static IServiceCollection AddNopHostCheckoutWeb(this IServiceCollection services)
        {
            services.AddScoped<CheckoutModelFactory>();
            services.AddScoped<IAddressModelFactory>(sp => sp.GetRequiredService<CheckoutModelFactory>());
            services.AddScoped<ICheckoutModelFactory>(sp => sp.GetRequiredService<CheckoutModelFactory>());
            services.AddScoped<IShoppingCartModelFactory>(sp => sp.GetRequiredService<CheckoutModelFactory>());
            services.AddScoped<IWorkflowMessageService, WorkflowMessageService>();
            foreach (var serviceType in typeof(CheckoutServicesWithoutMembers).GetInterfaces())
                services.AddScoped(serviceType, typeof(CheckoutServicesWithoutMembers));
            return services;
        }
    }

    /// <summary>Serves the services the cart controller's constructor takes and no code calls a member of.</summary>
    public class CheckoutServicesWithoutMembers : INotificationService, IDownloadService, IProductAttributeParser
    {
    }
}

namespace Nop.Web.Framework.UI
{
    public enum ResourceLocation { Head, Footer }

    public partial interface INopHtmlHelper
    {
        void AddScriptParts(ResourceLocation location, string src, string debugSrc = "", bool excludeFromBundle = false);
        void AddCssFileParts(string src, string debugSrc = "", bool excludeFromBundle = false);
        IHtmlContent GenerateScripts(ResourceLocation location);
    }

    /// <summary>The page's script and style files, written by the layout.</summary>
    public partial class NopHtmlHelper
    {
        private readonly List<(ResourceLocation Location, string Src)> _scriptParts = new();
        private readonly List<string> _cssParts = new();

        public virtual void AddScriptParts(ResourceLocation location, string src, string debugSrc = "", bool excludeFromBundle = false)
        {
            if (!string.IsNullOrEmpty(src) && !_scriptParts.Contains((location, src)))
                _scriptParts.Add((location, src));
        }

        public virtual void AddCssFileParts(string src, string debugSrc = "", bool excludeFromBundle = false)
        {
            if (!string.IsNullOrEmpty(src) && !_cssParts.Contains(src))
                _cssParts.Add(src);
        }

        /// <summary>
        /// debugSrc and excludeFromBundle are ignored, and there is no bundling. Style links come
        /// out only with the Head scripts, ahead of them, whereas nopCommerce writes CSS through a
        /// separate GenerateCssFiles method. A source such as "~/js/a.js" is written as "/js/a.js",
        /// with the tilde dropped and no path base added.
        /// </summary>
        public virtual IHtmlContent GenerateScripts(ResourceLocation location) => new HtmlString(string.Concat(
            _cssParts.Where(_ => location == ResourceLocation.Head).Select(src => $"<link href=\"{_htmlEncoder.Encode(src.TrimStart('~'))}\" rel=\"stylesheet\" />")
                .Concat(_scriptParts.Where(p => p.Location == location).Select(p => $"<script src=\"{_htmlEncoder.Encode(p.Src.TrimStart('~'))}\"></script>"))));
    }
}

namespace Nop.Web.Framework.Events
{
    /// <summary>Published by the layout before a page is written.</summary>
    public class PageRenderingEvent
    {
        public PageRenderingEvent(Nop.Web.Framework.UI.INopHtmlHelper helper, string overriddenRouteName = null)
        {
            Helper = helper;
            OverriddenRouteName = overriddenRouteName;
        }

        public Nop.Web.Framework.UI.INopHtmlHelper Helper { get; }

        public string OverriddenRouteName { get; }

        public string GetRouteName(bool handleDefaultRoutes = false) =>
            OverriddenRouteName ?? EngineContext.Current.Resolve<Microsoft.AspNetCore.Http.IHttpContextAccessor>()?.HttpContext?.GetEndpoint()?
                .Metadata.GetMetadata<Microsoft.AspNetCore.Routing.RouteNameMetadata>()?.RouteName;
    }
}
