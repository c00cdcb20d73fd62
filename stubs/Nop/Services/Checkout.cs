// Stand-in for the host platform: the services of the checkout. Addresses, countries and states,
// generic attributes, the cart's totals (no tax), discounts, gift cards, reward points, checkout
// attributes, one shipping method, one pickup point provider (the store) and one payment method
// of the stand-in's own (the payment answers unpaid), and the placing of orders. All answers are
// computed from the database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Discounts;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Shipping;
using Nop.Core.Domain.Tax;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Discounts;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Services.Shipping;

namespace Nop.Services.Common
{
    public interface IGenericAttributeService
    {
        Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default);
        Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0);
    }

    /// <summary>Values of an entity by key and store; simple values as text, others as JSON.</summary>
    public class GenericAttributeService : IGenericAttributeService
    {
        private readonly IRepository<GenericAttribute> _repository;

        public GenericAttributeService(IRepository<GenericAttribute> repository) => _repository = repository;

        private GenericAttribute Find(BaseEntity entity, string key, int storeId)
        {
            var keyGroup = entity.GetType().Name;
            return _repository.Table.FirstOrDefault(a => a.EntityId == entity.Id && a.KeyGroup == keyGroup && a.Key == key && a.StoreId == storeId);
        }

        private static bool IsSimple(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
            (Nullable.GetUnderlyingType(type) is Type inner && IsSimple(inner));

        public Task<TPropType> GetAttributeAsync<TPropType>(BaseEntity entity, string key, int storeId = 0, TPropType defaultValue = default)
        {
            // A null entity gives defaultValue here, where nopCommerce's GenericAttributeService
            // throws ArgumentNullException.
            var value = entity == null ? null : Find(entity, key, storeId)?.Value;
            if (string.IsNullOrEmpty(value))
                return Task.FromResult(defaultValue);
            // Types other than primitives, enums, string, decimal and their nullables are read and
            // written as JSON here, so a ShippingOption or a List<ShippingOption> round-trips
            // through JsonSerializer. nopCommerce converts every value with CommonHelper.To and
            // the type's registered converter.
            return Task.FromResult(IsSimple(typeof(TPropType)) ? CommonHelper.To<TPropType>(value) : JsonSerializer.Deserialize<TPropType>(value));
        }

        public async Task SaveAttributeAsync<TPropType>(BaseEntity entity, string key, TPropType value, int storeId = 0)
        {
            var text = value == null ? null : IsSimple(typeof(TPropType)) ? CommonHelper.ConvertToString(value) : JsonSerializer.Serialize(value);
            var attribute = Find(entity, key, storeId);
            if (string.IsNullOrEmpty(text))
            {
                if (attribute != null)
                    await _repository.DeleteAsync(attribute);
            }
            else if (attribute != null)
            {
                attribute.Value = text;
                await _repository.UpdateAsync(attribute);
            }
            else
                await _repository.InsertAsync(new GenericAttribute { EntityId = entity.Id, KeyGroup = entity.GetType().Name, Key = key, Value = text, StoreId = storeId });
        }
    }

    public interface IAddressService
    {
        Task<Address> GetAddressByIdAsync(int addressId);
        Task InsertAddressAsync(Address address);
        Task UpdateAddressAsync(Address address);
        Address FindAddress(List<Address> source, string firstName, string lastName, string phoneNumber, string email, string faxNumber, string company,
            string address1, string address2, string city, string county, int? stateProvinceId, string zipPostalCode, int? countryId, string customAttributes);
    }

    public class AddressService : IAddressService
    {
        private readonly IRepository<Address> _repository;

        public AddressService(IRepository<Address> repository) => _repository = repository;

        public Task<Address> GetAddressByIdAsync(int addressId) => _repository.GetByIdAsync(addressId);

        public Task InsertAddressAsync(Address address)
        {
            // A CountryId or StateProvinceId of 0 is stored as given. nopCommerce's
            // InsertAddressAsync turns such zero ids into null before inserting.
            if (address.CreatedOnUtc == default)
                address.CreatedOnUtc = DateTime.UtcNow;
            return _repository.InsertAsync(address);
        }

        public Task UpdateAddressAsync(Address address) => _repository.UpdateAsync(address);

        private static bool Same(string a, string b) => (a ?? string.Empty).Trim().Equals((b ?? string.Empty).Trim(), StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Fields match here after trimming and ignoring case, so " Main St" and "main st" count as
        /// the same address, and null, empty and blank are all equal. nopCommerce's FindAddress
        /// compares the strings as they are, treating only null and empty as equal.
        /// </summary>
        public Address FindAddress(List<Address> source, string firstName, string lastName, string phoneNumber, string email, string faxNumber, string company,
            string address1, string address2, string city, string county, int? stateProvinceId, string zipPostalCode, int? countryId, string customAttributes) =>
            source.FirstOrDefault(a => Same(a.FirstName, firstName) && Same(a.LastName, lastName) && Same(a.PhoneNumber, phoneNumber) && Same(a.Email, email) &&
                Same(a.FaxNumber, faxNumber) && Same(a.Company, company) && Same(a.Address1, address1) && Same(a.Address2, address2) && Same(a.City, city) &&
                Same(a.County, county) && (a.StateProvinceId ?? 0) == (stateProvinceId ?? 0) && Same(a.ZipPostalCode, zipPostalCode) &&
                (a.CountryId ?? 0) == (countryId ?? 0) && Same(a.CustomAttributes, customAttributes));
    }

    public interface IAddressAttributeService
    {
        Task<IList<AddressAttribute>> GetAllAddressAttributesAsync();
        Task<IList<AddressAttributeValue>> GetAddressAttributeValuesAsync(int addressAttributeId);
    }

    public interface IAddressAttributeParser
    {
        string AddAddressAttribute(string attributesXml, AddressAttribute attribute, string value);
        Task<IList<string>> GetAttributeWarningsAsync(string attributesXml);
    }

    /// <summary>Address attributes kept as "&lt;Attributes&gt;&lt;AddressAttribute ID=".."&gt;&lt;Value&gt;..".</summary>
    public class AddressAttributeService : IAddressAttributeService, IAddressAttributeParser
    {
        private readonly IRepository<AddressAttribute> _repository;
        private readonly IRepository<AddressAttributeValue> _valueRepository;

        public AddressAttributeService(IRepository<AddressAttribute> repository, IRepository<AddressAttributeValue> valueRepository)
        {
            _repository = repository;
            _valueRepository = valueRepository;
        }

        public Task<IList<AddressAttribute>> GetAllAddressAttributesAsync() => _repository.GetAllAsync(q => q.OrderBy(a => a.DisplayOrder).ThenBy(a => a.Id));

        public Task<IList<AddressAttributeValue>> GetAddressAttributeValuesAsync(int addressAttributeId) =>
            _valueRepository.GetAllAsync(q => q.Where(v => v.AddressAttributeId == addressAttributeId).OrderBy(v => v.DisplayOrder).ThenBy(v => v.Id));

        public string AddAddressAttribute(string attributesXml, AddressAttribute attribute, string value) =>
            AttributesXml.Add(attributesXml, "AddressAttribute", attribute.Id, value);

        public async Task<IList<string>> GetAttributeWarningsAsync(string attributesXml)
        {
            var warnings = new List<string>();
            var given = AttributesXml.Parse(attributesXml, "AddressAttribute");
            foreach (var attribute in (await GetAllAddressAttributesAsync()).Where(a => a.IsRequired))
                if (!given.Any(v => v.Id == attribute.Id && !string.IsNullOrWhiteSpace(v.Value)))
                    warnings.Add($"Please select {attribute.Name}");
            return warnings;
        }
    }

    /// <summary>The attribute XML both address and checkout attributes are kept in.</summary>
    public static class AttributesXml
    {
        public static string Add(string attributesXml, string element, int id, string value)
        {
            var root = string.IsNullOrEmpty(attributesXml) ? new XElement("Attributes") : XElement.Parse(attributesXml);
            var node = root.Elements(element).FirstOrDefault(e => (string)e.Attribute("ID") == id.ToString());
            if (node == null)
                root.Add(node = new XElement(element, new XAttribute("ID", id)));
            node.Add(new XElement(element + "Value", new XElement("Value", value)));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        public static List<(int Id, string Value)> Parse(string attributesXml, string element) =>
            string.IsNullOrEmpty(attributesXml) ? new List<(int, string)>() :
            XElement.Parse(attributesXml).Elements(element)
                .SelectMany(e => e.Elements(element + "Value").Select(v => ((int)e.Attribute("ID"), (string)v.Element("Value")))).ToList();
    }
}

namespace Nop.Services.Customers
{
    public static partial class NopCustomerDefaults
    {
        public const string FirstNameAttribute = "FirstName";
        public const string LastNameAttribute = "LastName";
        public const string CompanyAttribute = "Company";
        public const string StreetAddressAttribute = "StreetAddress";
        public const string StreetAddress2Attribute = "StreetAddress2";
        public const string ZipPostalCodeAttribute = "ZipPostalCode";
        public const string CityAttribute = "City";
        public const string CountyAttribute = "County";
        public const string CountryIdAttribute = "CountryId";
        public const string StateProvinceIdAttribute = "StateProvinceId";
        public const string PhoneAttribute = "Phone";
        public const string FaxAttribute = "Fax";
        public const string VatNumberAttribute = "VatNumber";
        public const string VatNumberStatusIdAttribute = "VatNumberStatusId";
        public const string CheckoutAttributes = "CheckoutAttributes";
        public const string OfferedShippingOptionsAttribute = "OfferedShippingOptions";
        public const string SelectedShippingOptionAttribute = "SelectedShippingOption";
        public const string SelectedPickupPointAttribute = "SelectedPickupPoint";
        public const string SelectedPaymentMethodAttribute = "SelectedPaymentMethod";
        public const string UseRewardPointsDuringCheckoutAttribute = "UseRewardPointsDuringCheckout";
    }

    public partial interface ICustomerService
    {
        Task<bool> IsGuestAsync(Customer customer, bool onlyActiveCustomerRoles = true);
        Task UpdateCustomerAsync(Customer customer);
        Task<IList<Address>> GetAddressesByCustomerIdAsync(int customerId);
        Task<Address> GetCustomerAddressAsync(int customerId, int addressId);
        Task<Address> GetCustomerBillingAddressAsync(Customer customer);
        Task<Address> GetCustomerShippingAddressAsync(Customer customer);
        Task InsertCustomerAddressAsync(Customer customer, Address address);
        Task<string[]> ParseAppliedDiscountCouponCodesAsync(Customer customer);
        Task ApplyDiscountCouponCodeAsync(Customer customer, string couponCode);
        Task RemoveDiscountCouponCodeAsync(Customer customer, string couponCode);
        Task ApplyGiftCardCouponCodeAsync(Customer customer, string couponCode);
        Task RemoveGiftCardCouponCodeAsync(Customer customer, string couponCode);
        Task ResetCheckoutDataAsync(Customer customer, int storeId, bool clearCouponCodes = false, bool clearCheckoutAttributes = false);
    }

    /// <summary>The checkout's members, served by <see cref="CustomerCheckoutService"/> of the request.</summary>
    public partial class CustomerService
    {
        private static CustomerCheckoutService Checkout => Nop.Core.Infrastructure.EngineContext.Current.Resolve<CustomerCheckoutService>();

        public Task<bool> IsGuestAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
            IsInCustomerRoleAsync(customer, NopCustomerDefaults.GuestsRoleName, onlyActiveCustomerRoles);
        public Task UpdateCustomerAsync(Customer customer) => _customerRepository.UpdateAsync(customer);
        public Task<IList<Address>> GetAddressesByCustomerIdAsync(int customerId) => Checkout.GetAddressesByCustomerIdAsync(customerId);
        public Task<Address> GetCustomerAddressAsync(int customerId, int addressId) => Checkout.GetCustomerAddressAsync(customerId, addressId);
        public Task<Address> GetCustomerBillingAddressAsync(Customer customer) => Checkout.GetCustomerBillingAddressAsync(customer);
        public Task<Address> GetCustomerShippingAddressAsync(Customer customer) => Checkout.GetCustomerShippingAddressAsync(customer);
        public Task InsertCustomerAddressAsync(Customer customer, Address address) => Checkout.InsertCustomerAddressAsync(customer, address);
        public Task<string[]> ParseAppliedDiscountCouponCodesAsync(Customer customer) => Checkout.ParseAppliedDiscountCouponCodesAsync(customer);
        public Task ApplyDiscountCouponCodeAsync(Customer customer, string couponCode) => Checkout.ApplyDiscountCouponCodeAsync(customer, couponCode);
        public Task RemoveDiscountCouponCodeAsync(Customer customer, string couponCode) => Checkout.RemoveDiscountCouponCodeAsync(customer, couponCode);
        public Task ApplyGiftCardCouponCodeAsync(Customer customer, string couponCode) => Checkout.ApplyGiftCardCouponCodeAsync(customer, couponCode);
        public Task RemoveGiftCardCouponCodeAsync(Customer customer, string couponCode) => Checkout.RemoveGiftCardCouponCodeAsync(customer, couponCode);
        /// <summary>
        /// This ICustomerService has no clearRewardPoints, clearShippingMethod or
        /// clearPaymentMethod parameters, so a reset through CustomerService always clears the
        /// reward point choice, the shipping option, the pickup point and the payment method.
        /// nopCommerce's interface lets callers keep any of them.
        /// </summary>
        public Task ResetCheckoutDataAsync(Customer customer, int storeId, bool clearCouponCodes = false, bool clearCheckoutAttributes = false) =>
            Checkout.ResetCheckoutDataAsync(customer, storeId, clearCouponCodes, clearCheckoutAttributes);
    }

    /// <summary>The customer's addresses, coupon codes and checkout data.</summary>
    public class CustomerCheckoutService
    {
        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<CustomerAddressMapping> _mappingRepository;
        private readonly IRepository<Address> _addressRepository;
        private readonly IGenericAttributeService _genericAttributeService;

        public CustomerCheckoutService(IRepository<Customer> customerRepository, IRepository<CustomerAddressMapping> mappingRepository,
            IRepository<Address> addressRepository, IGenericAttributeService genericAttributeService)
        {
            _customerRepository = customerRepository;
            _mappingRepository = mappingRepository;
            _addressRepository = addressRepository;
            _genericAttributeService = genericAttributeService;
        }

        public const string DiscountCouponCodeAttribute = "DiscountCouponCode";
        public const string GiftCardCouponCodesAttribute = "GiftCardCouponCodes";

        public Task UpdateCustomerAsync(Customer customer) => _customerRepository.UpdateAsync(customer);

        public Task<IList<Address>> GetAddressesByCustomerIdAsync(int customerId) =>
            Task.FromResult<IList<Address>>((from a in _addressRepository.Table
                                             join m in _mappingRepository.Table on a.Id equals m.AddressId
                                             where m.CustomerId == customerId
                                             orderby a.Id
                                             select a).ToList());

        public async Task<Address> GetCustomerAddressAsync(int customerId, int addressId) =>
            (await GetAddressesByCustomerIdAsync(customerId)).FirstOrDefault(a => a.Id == addressId);

        public async Task<Address> GetCustomerBillingAddressAsync(Customer customer) =>
            customer?.BillingAddressId is int id ? await GetCustomerAddressAsync(customer.Id, id) : null;

        public async Task<Address> GetCustomerShippingAddressAsync(Customer customer) =>
            customer?.ShippingAddressId is int id ? await GetCustomerAddressAsync(customer.Id, id) : null;

        public async Task InsertCustomerAddressAsync(Customer customer, Address address)
        {
            if (!_mappingRepository.Table.Any(m => m.CustomerId == customer.Id && m.AddressId == address.Id))
                await _mappingRepository.InsertAsync(new CustomerAddressMapping { CustomerId = customer.Id, AddressId = address.Id });
        }

        public async Task<string[]> ParseAppliedDiscountCouponCodesAsync(Customer customer) =>
            Split(await _genericAttributeService.GetAttributeAsync<string>(customer, DiscountCouponCodeAttribute));

        public async Task<string[]> ParseAppliedGiftCardCouponCodesAsync(Customer customer) =>
            Split(await _genericAttributeService.GetAttributeAsync<string>(customer, GiftCardCouponCodesAttribute));

        /// <summary>
        /// Coupon codes are kept as one newline-separated text value: "SAVE10\n WINTER \n" splits
        /// into "SAVE10" and "WINTER", with entries trimmed and blanks dropped. nopCommerce stores
        /// the codes as an XML list under the same generic attribute keys.
        /// </summary>
        private static string[] Split(string codes) => (codes ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        private async Task SaveCodesAsync(Customer customer, string key, IEnumerable<string> codes) =>
            await _genericAttributeService.SaveAttributeAsync(customer, key, string.Join("\n", codes.Distinct(StringComparer.InvariantCultureIgnoreCase)));

        public async Task ApplyDiscountCouponCodeAsync(Customer customer, string couponCode) =>
            await SaveCodesAsync(customer, DiscountCouponCodeAttribute, (await ParseAppliedDiscountCouponCodesAsync(customer)).Append(couponCode.Trim()));

        public async Task RemoveDiscountCouponCodeAsync(Customer customer, string couponCode) =>
            await SaveCodesAsync(customer, DiscountCouponCodeAttribute, (await ParseAppliedDiscountCouponCodesAsync(customer))
                .Where(c => !c.Equals(couponCode?.Trim(), StringComparison.InvariantCultureIgnoreCase)));

        public async Task ApplyGiftCardCouponCodeAsync(Customer customer, string couponCode) =>
            await SaveCodesAsync(customer, GiftCardCouponCodesAttribute, (await ParseAppliedGiftCardCouponCodesAsync(customer)).Append(couponCode.Trim()));

        public async Task RemoveGiftCardCouponCodeAsync(Customer customer, string couponCode) =>
            await SaveCodesAsync(customer, GiftCardCouponCodesAttribute, (await ParseAppliedGiftCardCouponCodesAsync(customer))
                .Where(c => !c.Equals(couponCode?.Trim(), StringComparison.InvariantCultureIgnoreCase)));

        /// <summary>Forgets the chosen shipping and payment, and the coupons and gift cards when asked.</summary>
        public async Task ResetCheckoutDataAsync(Customer customer, int storeId, bool clearCouponCodes = false, bool clearCheckoutAttributes = false,
            bool clearRewardPoints = true, bool clearShippingMethod = true, bool clearPaymentMethod = true)
        {
            if (clearCouponCodes)
            {
                await _genericAttributeService.SaveAttributeAsync<string>(customer, DiscountCouponCodeAttribute, null);
                await _genericAttributeService.SaveAttributeAsync<string>(customer, GiftCardCouponCodesAttribute, null);
            }
            if (clearCheckoutAttributes)
                await _genericAttributeService.SaveAttributeAsync<string>(customer, NopCustomerDefaults.CheckoutAttributes, null, storeId);
            if (clearRewardPoints)
                await _genericAttributeService.SaveAttributeAsync(customer, NopCustomerDefaults.UseRewardPointsDuringCheckoutAttribute, false, storeId);
            if (clearShippingMethod)
            {
                await _genericAttributeService.SaveAttributeAsync<ShippingOption>(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, null, storeId);
                await _genericAttributeService.SaveAttributeAsync<List<ShippingOption>>(customer, NopCustomerDefaults.OfferedShippingOptionsAttribute, null, storeId);
                await _genericAttributeService.SaveAttributeAsync<PickupPoint>(customer, NopCustomerDefaults.SelectedPickupPointAttribute, null, storeId);
            }
            if (clearPaymentMethod)
                await _genericAttributeService.SaveAttributeAsync<string>(customer, NopCustomerDefaults.SelectedPaymentMethodAttribute, null, storeId);
        }
    }
}

namespace Nop.Services.Directory
{
    public interface ICountryService
    {
        Task<IList<Country>> GetAllCountriesAsync(int languageId = 0, bool showHidden = false);
        Task<IList<Country>> GetAllCountriesForBillingAsync(int languageId = 0, bool showHidden = false);
        Task<IList<Country>> GetAllCountriesForShippingAsync(int languageId = 0, bool showHidden = false);
        Task<Country> GetCountryByAddressAsync(Address address);
        Task<Country> GetCountryByIdAsync(int countryId);
        Task<Country> GetCountryByTwoLetterIsoCodeAsync(string twoLetterIsoCode);
    }

    public class CountryService : ICountryService
    {
        private readonly IRepository<Country> _repository;

        public CountryService(IRepository<Country> repository) => _repository = repository;

        /// <summary>
        /// languageId is ignored and LimitedToStores is not applied, so every published country is
        /// listed by DisplayOrder and then Name. nopCommerce's CountryService filters by the
        /// current store's mapping and sorts by the localized name when a languageId is given.
        /// </summary>
        public Task<IList<Country>> GetAllCountriesAsync(int languageId = 0, bool showHidden = false) =>
            _repository.GetAllAsync(q => q.Where(c => showHidden || c.Published).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Name));

        public async Task<IList<Country>> GetAllCountriesForBillingAsync(int languageId = 0, bool showHidden = false) =>
            (await GetAllCountriesAsync(languageId, showHidden)).Where(c => c.AllowsBilling).ToList();

        public async Task<IList<Country>> GetAllCountriesForShippingAsync(int languageId = 0, bool showHidden = false) =>
            (await GetAllCountriesAsync(languageId, showHidden)).Where(c => c.AllowsShipping).ToList();

        public Task<Country> GetCountryByAddressAsync(Address address) => GetCountryByIdAsync(address?.CountryId ?? 0);

        public Task<Country> GetCountryByIdAsync(int countryId) => countryId == 0 ? Task.FromResult<Country>(null) : _repository.GetByIdAsync(countryId);

        public Task<Country> GetCountryByTwoLetterIsoCodeAsync(string twoLetterIsoCode) =>
            Task.FromResult(_repository.Table.FirstOrDefault(c => c.TwoLetterIsoCode == twoLetterIsoCode));
    }

    public interface IStateProvinceService
    {
        Task<StateProvince> GetStateProvinceByIdAsync(int stateProvinceId);
        Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId, int languageId = 0, bool showHidden = false);
    }

    public class StateProvinceService : IStateProvinceService
    {
        private readonly IRepository<StateProvince> _repository;

        public StateProvinceService(IRepository<StateProvince> repository) => _repository = repository;

        public Task<StateProvince> GetStateProvinceByIdAsync(int stateProvinceId) => _repository.GetByIdAsync(stateProvinceId);

        public Task<IList<StateProvince>> GetStateProvincesByCountryIdAsync(int countryId, int languageId = 0, bool showHidden = false) =>
            _repository.GetAllAsync(q => q.Where(s => s.CountryId == countryId && (showHidden || s.Published)).OrderBy(s => s.DisplayOrder).ThenBy(s => s.Name));
    }
}

namespace Nop.Services.Discounts
{
    public class DiscountValidationResult
    {
        public bool IsValid { get; set; }
        public IList<string> Errors { get; set; } = new List<string>();
    }

    public interface IDiscountService
    {
        Task<IList<Discount>> GetAllDiscountsAsync(string couponCode = null, string discountName = null, bool showHidden = false);
        Task<Discount> GetDiscountByIdAsync(int discountId);
        Task<DiscountValidationResult> ValidateDiscountAsync(Discount discount, Customer customer, string[] couponCodesToValidate);
        decimal GetDiscountAmount(Discount discount, decimal amount);
    }

    public class DiscountService : IDiscountService
    {
        private readonly IRepository<Discount> _repository;

        public DiscountService(IRepository<Discount> repository) => _repository = repository;

        public Task<IList<Discount>> GetAllDiscountsAsync(string couponCode = null, string discountName = null, bool showHidden = false) =>
            _repository.GetAllAsync(q => q.Where(d => (showHidden || d.IsActive) && (couponCode == null || d.CouponCode == couponCode)
                && (discountName == null || d.Name.Contains(discountName))).OrderBy(d => d.Id));

        public Task<Discount> GetDiscountByIdAsync(int discountId) => _repository.GetByIdAsync(discountId);

        /// <summary>Valid when active, within its dates and, if it needs one, its coupon code is given.</summary>
        public Task<DiscountValidationResult> ValidateDiscountAsync(Discount discount, Customer customer, string[] couponCodesToValidate)
        {
            var result = new DiscountValidationResult();
            var now = DateTime.UtcNow;
            // Only the active flag, the date window and the coupon code are checked. nopCommerce
            // also checks discount requirements, usage limitations and the discount type. Its
            // messages come from locale resources rather than fixed English text.
            if (!discount.IsActive || discount.StartDateUtc > now || discount.EndDateUtc < now)
                result.Errors.Add("Sorry, this offer is expired");
            else if (discount.RequiresCouponCode && !(couponCodesToValidate ?? Array.Empty<string>()).Any(c => c.Equals(discount.CouponCode, StringComparison.InvariantCultureIgnoreCase)))
                result.Errors.Add("The coupon code is not valid");
            result.IsValid = result.Errors.Count == 0;
            return Task.FromResult(result);
        }

        /// <summary>
        /// A percentage is taken of amount, rounded to two places and capped at amount. For
        /// example, 10% of 129.99 gives 13.00, and a fixed 50 on an amount of 30 gives 30.
        /// nopCommerce's GetDiscountAmount does not cap at amount; it limits a percentage by
        /// MaximumDiscountAmount and floors the result at zero.
        /// </summary>
        public decimal GetDiscountAmount(Discount discount, decimal amount) =>
            Math.Min(amount, Math.Round(discount.UsePercentage ? amount * discount.DiscountPercentage / 100 : discount.DiscountAmount, 2));
    }
}

namespace Nop.Services.Orders
{
    public interface ICheckoutAttributeService
    {
        Task<IList<CheckoutAttribute>> GetAllCheckoutAttributesAsync(int storeId = 0, bool excludeShippableAttributes = false);
        Task<CheckoutAttribute> GetCheckoutAttributeByIdAsync(int checkoutAttributeId);
        Task<IList<CheckoutAttributeValue>> GetCheckoutAttributeValuesAsync(int checkoutAttributeId);
    }

    public interface ICheckoutAttributeParser
    {
        string AddCheckoutAttribute(string attributesXml, CheckoutAttribute ca, string value);
        Task<bool?> IsConditionMetAsync(CheckoutAttribute attribute, string selectedAttributesXml);
    }

    /// <summary>Checkout attributes kept in the attribute XML; a condition is "&lt;Attributes&gt;" naming another attribute's value.</summary>
    public class CheckoutAttributeService : ICheckoutAttributeService, ICheckoutAttributeParser
    {
        private readonly IRepository<CheckoutAttribute> _repository;
        private readonly IRepository<CheckoutAttributeValue> _valueRepository;

        public CheckoutAttributeService(IRepository<CheckoutAttribute> repository, IRepository<CheckoutAttributeValue> valueRepository)
        {
            _repository = repository;
            _valueRepository = valueRepository;
        }

        /// <summary>
        /// storeId is ignored, so LimitedToStores attributes show in every store. nopCommerce
        /// applies the store mapping when a storeId is given.
        /// </summary>
        public Task<IList<CheckoutAttribute>> GetAllCheckoutAttributesAsync(int storeId = 0, bool excludeShippableAttributes = false) =>
            _repository.GetAllAsync(q => q.Where(a => !excludeShippableAttributes || !a.ShippableProductRequired).OrderBy(a => a.DisplayOrder).ThenBy(a => a.Id));

        public Task<CheckoutAttribute> GetCheckoutAttributeByIdAsync(int checkoutAttributeId) => _repository.GetByIdAsync(checkoutAttributeId);

        public Task<IList<CheckoutAttributeValue>> GetCheckoutAttributeValuesAsync(int checkoutAttributeId) =>
            _valueRepository.GetAllAsync(q => q.Where(v => v.CheckoutAttributeId == checkoutAttributeId).OrderBy(v => v.DisplayOrder).ThenBy(v => v.Id));

        public string AddCheckoutAttribute(string attributesXml, CheckoutAttribute ca, string value) => AttributesXml.Add(attributesXml, "CheckoutAttribute", ca.Id, value);

        public Task<bool?> IsConditionMetAsync(CheckoutAttribute attribute, string selectedAttributesXml)
        {
            var condition = AttributesXml.Parse(attribute.ConditionAttributeXml, "CheckoutAttribute");
            if (condition.Count == 0)
                return Task.FromResult<bool?>(null);
            var selected = AttributesXml.Parse(selectedAttributesXml, "CheckoutAttribute");
            return Task.FromResult<bool?>(condition.All(c => selected.Contains(c)));
        }
    }

    public interface IGiftCardService
    {
        Task<IList<GiftCard>> GetAllGiftCardsAsync(string giftCardCouponCode = null);
        Task<GiftCard> GetGiftCardByIdAsync(int giftCardId);
        Task<bool> IsGiftCardValidAsync(GiftCard giftCard);
        Task<decimal> GetGiftCardRemainingAmountAsync(GiftCard giftCard);
    }

    public class GiftCardService : IGiftCardService
    {
        private readonly IRepository<GiftCard> _repository;
        private readonly IRepository<GiftCardUsageHistory> _historyRepository;

        public GiftCardService(IRepository<GiftCard> repository, IRepository<GiftCardUsageHistory> historyRepository)
        {
            _repository = repository;
            _historyRepository = historyRepository;
        }

        public Task<IList<GiftCard>> GetAllGiftCardsAsync(string giftCardCouponCode = null) =>
            _repository.GetAllAsync(q => q.Where(g => giftCardCouponCode == null || g.GiftCardCouponCode == giftCardCouponCode).OrderBy(g => g.Id));

        public Task<GiftCard> GetGiftCardByIdAsync(int giftCardId) => _repository.GetByIdAsync(giftCardId);

        public async Task<bool> IsGiftCardValidAsync(GiftCard giftCard) => giftCard.IsGiftCardActivated && await GetGiftCardRemainingAmountAsync(giftCard) > 0;

        public Task<decimal> GetGiftCardRemainingAmountAsync(GiftCard giftCard) =>
            Task.FromResult(Math.Max(giftCard.Amount - _historyRepository.Table.Where(h => h.GiftCardId == giftCard.Id).Sum(h => h.UsedValue), 0));
    }

    public interface IRewardPointService
    {
        Task<int> GetRewardPointsBalanceAsync(int customerId, int storeId);
    }

    public class RewardPointService : IRewardPointService
    {
        private readonly IRepository<RewardPointsHistory> _repository;

        public RewardPointService(IRepository<RewardPointsHistory> repository) => _repository = repository;

        /// <summary>
        /// The balance is the sum of Points over the matching history, and a storeId of 0 counts
        /// every store. For example, +500 and -200 give 300. nopCommerce reads the running
        /// PointsBalance of the customer's latest history entry instead of summing.
        /// </summary>
        public Task<int> GetRewardPointsBalanceAsync(int customerId, int storeId) =>
            Task.FromResult(_repository.Table.Where(h => h.CustomerId == customerId && (storeId == 0 || h.StoreId == storeId)).Sum(h => h.Points));
    }

    public interface IOrderService
    {
        Task<Order> GetOrderByIdAsync(int orderId);
        Task<IPagedList<Order>> SearchOrdersAsync(int storeId = 0, int customerId = 0, int pageIndex = 0, int pageSize = int.MaxValue);
    }

    public class OrderService : IOrderService
    {
        private readonly IRepository<Order> _repository;

        public OrderService(IRepository<Order> repository) => _repository = repository;

        public Task<Order> GetOrderByIdAsync(int orderId) => _repository.GetByIdAsync(orderId);

        public Task<IPagedList<Order>> SearchOrdersAsync(int storeId = 0, int customerId = 0, int pageIndex = 0, int pageSize = int.MaxValue) =>
            _repository.GetAllPagedAsync(q => q.Where(o => !o.Deleted && (storeId == 0 || o.StoreId == storeId) && (customerId == 0 || o.CustomerId == customerId))
                .OrderByDescending(o => o.CreatedOnUtc).ThenByDescending(o => o.Id), pageIndex, pageSize);
    }

    public class AppliedGiftCard
    {
        public GiftCard GiftCard { get; set; }
        public decimal AmountCanBeUsed { get; set; }
    }

    /// <summary>The cart's totals, every part computed from the data.</summary>
    public class CartTotals
    {
        public decimal SubTotal { get; set; }
        public decimal Discount { get; set; }
        public List<Discount> AppliedDiscounts { get; set; } = new();
        public decimal? Shipping { get; set; }
        public decimal PaymentFee { get; set; }
        public List<AppliedGiftCard> AppliedGiftCards { get; set; } = new();
        public int RedeemedRewardPoints { get; set; }
        public decimal RedeemedRewardPointsAmount { get; set; }
        public decimal? Total { get; set; }
    }

    public interface IOrderTotalCalculationService
    {
        Task<CartTotals> GetCartTotalsAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null, bool usePaymentMethodAdditionalFee = true);
        Task<(decimal? shoppingCartTotal, decimal discountAmount, List<Discount> appliedDiscounts, List<AppliedGiftCard> appliedGiftCards, int redeemedRewardPoints, decimal redeemedRewardPointsAmount)>
            GetShoppingCartTotalAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null, bool usePaymentMethodAdditionalFee = true);
        bool CheckMinimumRewardPointsToUseRequirement(int rewardPoints);
    }

    public class OrderTotalCalculationService : IOrderTotalCalculationService
    {
        private readonly IProductService _productService;
        private readonly IDiscountService _discountService;
        private readonly IGiftCardService _giftCardService;
        private readonly IRewardPointService _rewardPointService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly CustomerCheckoutService _customerCheckoutService;
        private readonly ICustomerService _customerService;
        private readonly IPaymentService _paymentService;
        private readonly IShoppingCartService _shoppingCartService;
        private readonly RewardPointsSettings _rewardPointsSettings;
        private readonly ICheckoutAttributeService _checkoutAttributeService;

        public OrderTotalCalculationService(IProductService productService, IDiscountService discountService, IGiftCardService giftCardService,
            IRewardPointService rewardPointService, IGenericAttributeService genericAttributeService, CustomerCheckoutService customerCheckoutService,
            ICustomerService customerService, IPaymentService paymentService, IShoppingCartService shoppingCartService, RewardPointsSettings rewardPointsSettings,
            ICheckoutAttributeService checkoutAttributeService)
        {
            _checkoutAttributeService = checkoutAttributeService;
            _productService = productService;
            _discountService = discountService;
            _giftCardService = giftCardService;
            _rewardPointService = rewardPointService;
            _genericAttributeService = genericAttributeService;
            _customerCheckoutService = customerCheckoutService;
            _customerService = customerService;
            _paymentService = paymentService;
            _shoppingCartService = shoppingCartService;
            _rewardPointsSettings = rewardPointsSettings;
        }

        /// <summary>
        /// Each line is Product.Price times quantity, so attribute price adjustments, tier prices,
        /// customer-entered prices and rentals are left out. For example, 2 × 19.99 plus 1 × 5
        /// gives 44.98. A product that no longer loads adds 0. nopCommerce prices each cart item
        /// with its attributes and discounts.
        /// </summary>
        public async Task<decimal> GetSubTotalAsync(IList<ShoppingCartItem> cart)
        {
            var subTotal = 0m;
            foreach (var item in cart)
                subTotal += ((await _productService.GetProductByIdAsync(item.ProductId))?.Price ?? 0) * item.Quantity;
            return subTotal;
        }

        /// <summary>
        /// The totals here carry no tax, and there are no automatic discounts without a coupon.
        /// nopCommerce also adds tax, applies discounts on items, shipping and order total, and
        /// rounds each step according to its settings.
        /// </summary>
        public async Task<CartTotals> GetCartTotalsAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null, bool usePaymentMethodAdditionalFee = true)
        {
            var totals = new CartTotals();
            if (!cart.Any())
                return totals;
            var customer = await _customerService.GetCustomerByIdAsync(cart[0].CustomerId);
            var storeId = cart[0].StoreId;
            totals.SubTotal = await GetSubTotalAsync(cart);
            // the price adjustments of the chosen checkout attribute values
            foreach (var (id, value) in AttributesXml.Parse(await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CheckoutAttributes, storeId), "CheckoutAttribute"))
                if ((await _checkoutAttributeService.GetCheckoutAttributeByIdAsync(id))?.ShouldHaveValues() == true && int.TryParse(value, out var valueId))
                    totals.SubTotal += (await _checkoutAttributeService.GetCheckoutAttributeValuesAsync(id)).FirstOrDefault(v => v.Id == valueId)?.PriceAdjustment ?? 0;

            // the best applied coupon discount
            foreach (var code in await _customerCheckoutService.ParseAppliedDiscountCouponCodesAsync(customer))
                foreach (var discount in await _discountService.GetAllDiscountsAsync(couponCode: code))
                    if ((await _discountService.ValidateDiscountAsync(discount, customer, new[] { code })).IsValid && _discountService.GetDiscountAmount(discount, totals.SubTotal) > totals.Discount)
                    {
                        // Only the single largest coupon discount is kept, replacing any earlier
                        // one. With a subtotal of 200, a 10% code gives 20 and a fixed 15 code
                        // gives 15, so only the 10% discount applies. nopCommerce can add several
                        // cumulative discounts together.
                        totals.Discount = _discountService.GetDiscountAmount(discount, totals.SubTotal);
                        totals.AppliedDiscounts = new List<Discount> { discount };
                    }

            if (await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart))
            {
                var option = await _genericAttributeService.GetAttributeAsync<ShippingOption>(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, storeId);
                // The rate of the stored option is taken as is. With no option chosen, Shipping
                // stays null, and so does Total. Free-shipping thresholds, additional shipping
                // charges and shipping discounts, which nopCommerce applies, do not exist here.
                totals.Shipping = option?.Rate;
            }
            else
                totals.Shipping = 0;
            if (usePaymentMethodAdditionalFee)
                totals.PaymentFee = await _paymentService.GetAdditionalHandlingFeeAsync(cart,
                    await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.SelectedPaymentMethodAttribute, storeId));

            // For example, a subtotal of 100, a discount of 10, shipping of 7.50 and a fee of 0
            // give 97.50 before gift cards and reward points. nopCommerce would add tax at this
            // point.
            var total = totals.SubTotal - totals.Discount + (totals.Shipping ?? 0) + totals.PaymentFee;
            foreach (var code in await _customerCheckoutService.ParseAppliedGiftCardCouponCodesAsync(customer))
                foreach (var giftCard in await _giftCardService.GetAllGiftCardsAsync(code))
                    if (total > 0 && await _giftCardService.IsGiftCardValidAsync(giftCard))
                    {
                        var amount = Math.Min(total, await _giftCardService.GetGiftCardRemainingAmountAsync(giftCard));
                        totals.AppliedGiftCards.Add(new AppliedGiftCard { GiftCard = giftCard, AmountCanBeUsed = amount });
                        total -= amount;
                    }

            useRewardPoints ??= await _genericAttributeService.GetAttributeAsync<bool>(customer, NopCustomerDefaults.UseRewardPointsDuringCheckoutAttribute, storeId);
            if (_rewardPointsSettings.Enabled && useRewardPoints == true && _rewardPointsSettings.ExchangeRate > 0)
            {
                var balance = await _rewardPointService.GetRewardPointsBalanceAsync(customer.Id, storeId);
                if (CheckMinimumRewardPointsToUseRequirement(balance))
                {
                    totals.RedeemedRewardPointsAmount = Math.Min(total, balance * _rewardPointsSettings.ExchangeRate);
                    totals.RedeemedRewardPoints = (int)Math.Ceiling(totals.RedeemedRewardPointsAmount / _rewardPointsSettings.ExchangeRate);
                    total -= totals.RedeemedRewardPointsAmount;
                }
            }
            totals.Total = totals.Shipping == null ? null : Math.Max(total, 0);
            return totals;
        }

        public async Task<(decimal? shoppingCartTotal, decimal discountAmount, List<Discount> appliedDiscounts, List<AppliedGiftCard> appliedGiftCards, int redeemedRewardPoints, decimal redeemedRewardPointsAmount)>
            GetShoppingCartTotalAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null, bool usePaymentMethodAdditionalFee = true)
        {
            var t = await GetCartTotalsAsync(cart, useRewardPoints, usePaymentMethodAdditionalFee);
            return (t.Total, t.Discount, t.AppliedDiscounts, t.AppliedGiftCards, t.RedeemedRewardPoints, t.RedeemedRewardPointsAmount);
        }

        /// <summary>
        /// A balance of 0 fails here even when MinimumRewardPointsToUse is 0. nopCommerce's check
        /// passes any balance when the minimum is 0 or less.
        /// </summary>
        public bool CheckMinimumRewardPointsToUseRequirement(int rewardPoints) => rewardPoints > 0 && rewardPoints >= _rewardPointsSettings.MinimumRewardPointsToUse;
    }

    public class PlaceOrderResult
    {
        public Order PlacedOrder { get; set; }
        public IList<string> Errors { get; set; } = new List<string>();
        public bool Success => Errors.Count == 0;
    }

    public interface IOrderProcessingService
    {
        Task<bool> IsPaymentWorkflowRequiredAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null);
        Task<PlaceOrderResult> PlaceOrderAsync(ProcessPaymentRequest processPaymentRequest);
    }

    /// <summary>Places the cart as an order: totals, payment, order lines, gift card use, reward points; then empties the cart.</summary>
    public class OrderProcessingService : IOrderProcessingService
    {
        private readonly IRepository<Order> _orderRepository;
        private readonly IRepository<OrderItem> _orderItemRepository;
        private readonly IRepository<GiftCardUsageHistory> _giftCardUsageRepository;
        private readonly IRepository<RewardPointsHistory> _rewardPointsRepository;
        private readonly ICustomerService _customerService;
        private readonly IShoppingCartService _shoppingCartService;
        private readonly OrderTotalCalculationService _orderTotalCalculationService;
        private readonly IPaymentService _paymentService;
        private readonly IGenericAttributeService _genericAttributeService;
        private readonly IProductService _productService;
        private readonly CustomerCheckoutService _customerCheckoutService;

        public OrderProcessingService(IRepository<Order> orderRepository, IRepository<OrderItem> orderItemRepository, IRepository<GiftCardUsageHistory> giftCardUsageRepository,
            IRepository<RewardPointsHistory> rewardPointsRepository, ICustomerService customerService, IShoppingCartService shoppingCartService,
            IOrderTotalCalculationService orderTotalCalculationService, IPaymentService paymentService, IGenericAttributeService genericAttributeService,
            IProductService productService, CustomerCheckoutService customerCheckoutService)
        {
            _orderRepository = orderRepository;
            _orderItemRepository = orderItemRepository;
            _giftCardUsageRepository = giftCardUsageRepository;
            _rewardPointsRepository = rewardPointsRepository;
            _customerService = customerService;
            _shoppingCartService = shoppingCartService;
            _orderTotalCalculationService = (OrderTotalCalculationService)orderTotalCalculationService;
            _paymentService = paymentService;
            _genericAttributeService = genericAttributeService;
            _productService = productService;
            _customerCheckoutService = customerCheckoutService;
        }

        public async Task<bool> IsPaymentWorkflowRequiredAsync(IList<ShoppingCartItem> cart, bool? useRewardPoints = null) =>
            (await _orderTotalCalculationService.GetCartTotalsAsync(cart, useRewardPoints)).Total is not decimal total || total != 0;

        /// <summary>
        /// Unlike nopCommerce's PlaceOrderAsync, this does not check MinimumOrderPlacementInterval
        /// or cart warnings. It adjusts no stock, and it writes no order notes, publishes no events
        /// and sends no notifications. The only checks are a loaded customer with a non-empty cart,
        /// a known total, and the addresses.
        /// </summary>
        public async Task<PlaceOrderResult> PlaceOrderAsync(ProcessPaymentRequest processPaymentRequest)
        {
            var result = new PlaceOrderResult();
            var customer = await _customerService.GetCustomerByIdAsync(processPaymentRequest.CustomerId);
            var cart = await _shoppingCartService.GetShoppingCartAsync(customer, ShoppingCartType.ShoppingCart, processPaymentRequest.StoreId);
            if (customer == null || !cart.Any())
            {
                result.Errors.Add("Cart is empty");
                return result;
            }
            var storeId = processPaymentRequest.StoreId;
            var totals = await _orderTotalCalculationService.GetCartTotalsAsync(cart);
            var requiresShipping = await _shoppingCartService.ShoppingCartRequiresShippingAsync(cart);
            var shippingOption = await _genericAttributeService.GetAttributeAsync<ShippingOption>(customer, NopCustomerDefaults.SelectedShippingOptionAttribute, storeId);
            var pickupInStore = await _genericAttributeService.GetAttributeAsync<PickupPoint>(customer, NopCustomerDefaults.SelectedPickupPointAttribute, storeId) != null;
            if (totals.Total == null)
                result.Errors.Add("Shipping rate couldn't be calculated");
            if (customer.BillingAddressId == null)
                result.Errors.Add("Billing address is not provided");
            if (requiresShipping && !pickupInStore && customer.ShippingAddressId == null)
                result.Errors.Add("Shipping address is not provided");
            if (result.Errors.Any())
                return result;

            processPaymentRequest.OrderTotal = totals.Total.Value;
            var paymentResult = processPaymentRequest.OrderTotal == 0 ? new ProcessPaymentResult { NewPaymentStatus = PaymentStatus.Paid }
                : await _paymentService.ProcessPaymentAsync(processPaymentRequest);
            foreach (var error in paymentResult.Errors)
                result.Errors.Add(error);
            if (result.Errors.Any())
                return result;

            var order = new Order
            {
                OrderGuid = processPaymentRequest.OrderGuid,
                StoreId = storeId,
                CustomerId = customer.Id,
                BillingAddressId = customer.BillingAddressId.Value,
                ShippingAddressId = requiresShipping && !pickupInStore ? customer.ShippingAddressId : null,
                PickupInStore = requiresShipping && pickupInStore,
                OrderStatusId = (int)OrderStatus.Pending,
                PaymentStatusId = (int)paymentResult.NewPaymentStatus,
                PaymentMethodSystemName = processPaymentRequest.PaymentMethodSystemName,
                OrderSubtotal = totals.SubTotal,
                OrderShipping = totals.Shipping ?? 0,
                PaymentMethodAdditionalFee = totals.PaymentFee,
                OrderDiscount = totals.Discount,
                OrderTotal = totals.Total.Value,
                CheckoutAttributesXml = await _genericAttributeService.GetAttributeAsync<string>(customer, NopCustomerDefaults.CheckoutAttributes, storeId),
                ShippingMethod = requiresShipping ? shippingOption?.Name : null,
                ShippingRateComputationMethodSystemName = requiresShipping ? shippingOption?.ShippingRateComputationMethodSystemName : null,
                CreatedOnUtc = DateTime.UtcNow
            };
            await _orderRepository.InsertAsync(order);
            foreach (var item in cart)
            {
                var price = (await _productService.GetProductByIdAsync(item.ProductId))?.Price ?? 0;
                // Order lines take the product's current Price with no attributes or discounts, so
                // the line prices can differ from the item prices nopCommerce would record. For
                // example, 3 × 12.50 gives a Price of 37.50.
                await _orderItemRepository.InsertAsync(new OrderItem { OrderId = order.Id, ProductId = item.ProductId, Quantity = item.Quantity, UnitPrice = price, Price = price * item.Quantity });
                await _shoppingCartService.DeleteShoppingCartItemAsync(item);
            }
            foreach (var giftCard in totals.AppliedGiftCards)
                await _giftCardUsageRepository.InsertAsync(new GiftCardUsageHistory { GiftCardId = giftCard.GiftCard.Id, UsedWithOrderId = order.Id, UsedValue = giftCard.AmountCanBeUsed, CreatedOnUtc = DateTime.UtcNow });
            if (totals.RedeemedRewardPoints > 0)
                await _rewardPointsRepository.InsertAsync(new RewardPointsHistory { CustomerId = customer.Id, StoreId = storeId, Points = -totals.RedeemedRewardPoints, UsedWithOrderId = order.Id, CreatedOnUtc = DateTime.UtcNow });
            await _customerCheckoutService.ResetCheckoutDataAsync(customer, storeId, clearCouponCodes: true, clearCheckoutAttributes: true);
            result.PlacedOrder = order;
            return result;
        }
    }

    /// <summary>The cart questions of the checkout.</summary>
    public class ShoppingCartCheckoutService
    {
        private readonly IRepository<ShoppingCartItem> _itemRepository;
        private readonly IProductService _productService;
        private readonly ICheckoutAttributeService _checkoutAttributeService;

        public ShoppingCartCheckoutService(IRepository<ShoppingCartItem> itemRepository, IProductService productService, ICheckoutAttributeService checkoutAttributeService)
        {
            _itemRepository = itemRepository;
            _productService = productService;
            _checkoutAttributeService = checkoutAttributeService;
        }

        public async Task<bool> ShoppingCartRequiresShippingAsync(IList<ShoppingCartItem> shoppingCart)
        {
            foreach (var item in shoppingCart)
                if ((await _productService.GetProductByIdAsync(item.ProductId))?.IsShipEnabled == true)
                    return true;
            return false;
        }

        /// <summary>The stand-in sells no recurring products.</summary>
        public Task<bool> ShoppingCartIsRecurringAsync(IList<ShoppingCartItem> shoppingCart) => Task.FromResult(false);

        public async Task<IList<string>> AddToCartAsync(Customer customer, Product product, ShoppingCartType shoppingCartType, int storeId, string attributesXml = null,
            decimal customerEnteredPrice = 0, DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool addRequiredProducts = true)
        {
            var warnings = new List<string>();
            if (product == null || product.Deleted || !product.Published)
            {
                warnings.Add("Product is not available");
                return warnings;
            }
            // An existing item is matched by product, store and cart type alone, so adding the
            // same product with other attributes raises its quantity and keeps the old attributes.
            // The addRequiredProducts flag is ignored, and there are no stock or
            // MaximumShoppingCartItems checks. nopCommerce matches attributes, prices and rental
            // dates, and it validates the item before adding.
            var existing = _itemRepository.Table.FirstOrDefault(i => i.CustomerId == customer.Id && i.StoreId == storeId && i.ProductId == product.Id && i.ShoppingCartTypeId == (int)shoppingCartType);
            if (existing != null)
            {
                existing.Quantity += quantity;
                existing.UpdatedOnUtc = DateTime.UtcNow;
                await _itemRepository.UpdateAsync(existing);
            }
            else
                await _itemRepository.InsertAsync(new ShoppingCartItem
                {
                    CustomerId = customer.Id, StoreId = storeId, ProductId = product.Id, ShoppingCartType = shoppingCartType, Quantity = quantity,
                    AttributesXml = attributesXml, CustomerEnteredPrice = customerEnteredPrice, RentalStartDateUtc = rentalStartDate, RentalEndDateUtc = rentalEndDate,
                    CreatedOnUtc = DateTime.UtcNow, UpdatedOnUtc = DateTime.UtcNow
                });
            return warnings;
        }

        /// <summary>
        /// attributesXml, customerEnteredPrice, the rental dates and resetCheckoutData are ignored;
        /// only the quantity changes. nopCommerce updates all of these and can reset the customer's
        /// checkout data.
        /// </summary>
        public async Task<IList<string>> UpdateShoppingCartItemAsync(Customer customer, int shoppingCartItemId, string attributesXml, decimal customerEnteredPrice,
            DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool resetCheckoutData = true)
        {
            var warnings = new List<string>();
            var item = _itemRepository.Table.FirstOrDefault(i => i.Id == shoppingCartItemId && i.CustomerId == customer.Id);
            if (item == null)
                return warnings;
            if (quantity <= 0)
            {
                await _itemRepository.DeleteAsync(item);
                return warnings;
            }
            var product = await _productService.GetProductByIdAsync(item.ProductId);
            // Stock is checked only when StockQuantity is above 0. For example, with 5 in stock a
            // quantity of 7 is refused and the item is left unchanged, while with 0 in stock any
            // quantity is accepted. nopCommerce checks stock according to the product's inventory
            // method.
            if (product != null && product.StockQuantity > 0 && quantity > product.StockQuantity)
            {
                warnings.Add($"Your quantity exceeds stock on hand. The maximum quantity that can be added is {product.StockQuantity}.");
                return warnings;
            }
            item.Quantity = quantity;
            item.UpdatedOnUtc = DateTime.UtcNow;
            await _itemRepository.UpdateAsync(item);
            return warnings;
        }

        /// <summary>An empty cart, products no longer sold, and (when asked) required checkout attributes left empty.</summary>
        public async Task<IList<string>> GetShoppingCartWarningsAsync(IList<ShoppingCartItem> shoppingCart, string checkoutAttributesXml, bool validateCheckoutAttributes)
        {
            var warnings = new List<string>();
            if (!shoppingCart.Any())
                warnings.Add("Your Shopping Cart is empty!");
            foreach (var item in shoppingCart)
                if ((await _productService.GetProductByIdAsync(item.ProductId)) is not Product product || product.Deleted || !product.Published)
                    warnings.Add($"Product (Id={item.ProductId}) is not available");
            if (validateCheckoutAttributes)
            {
                var selected = AttributesXml.Parse(checkoutAttributesXml, "CheckoutAttribute");
                foreach (var attribute in (await _checkoutAttributeService.GetAllCheckoutAttributesAsync(0, !await ShoppingCartRequiresShippingAsync(shoppingCart))).Where(a => a.IsRequired))
                    if (!selected.Any(s => s.Id == attribute.Id && !string.IsNullOrWhiteSpace(s.Value)))
                        warnings.Add($"Please select {attribute.Name}");
            }
            return warnings;
        }
    }
}

namespace Nop.Services.Orders
{
    public partial interface IShoppingCartService
    {
        Task<bool> ShoppingCartRequiresShippingAsync(IList<ShoppingCartItem> shoppingCart);
        Task<bool> ShoppingCartIsRecurringAsync(IList<ShoppingCartItem> shoppingCart);
        Task<IList<string>> AddToCartAsync(Customer customer, Product product, ShoppingCartType shoppingCartType, int storeId, string attributesXml = null,
            decimal customerEnteredPrice = 0, DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool addRequiredProducts = true);
        Task<IList<string>> UpdateShoppingCartItemAsync(Customer customer, int shoppingCartItemId, string attributesXml, decimal customerEnteredPrice,
            DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool resetCheckoutData = true);
        Task<IList<string>> GetShoppingCartWarningsAsync(IList<ShoppingCartItem> shoppingCart, string checkoutAttributesXml, bool validateCheckoutAttributes);
    }

    /// <summary>The checkout's members, served by <see cref="ShoppingCartCheckoutService"/> of the request.</summary>
    public partial class ShoppingCartService
    {
        private static ShoppingCartCheckoutService Checkout => Nop.Core.Infrastructure.EngineContext.Current.Resolve<ShoppingCartCheckoutService>();

        public Task<bool> ShoppingCartRequiresShippingAsync(IList<ShoppingCartItem> shoppingCart) => Checkout.ShoppingCartRequiresShippingAsync(shoppingCart);
        public Task<bool> ShoppingCartIsRecurringAsync(IList<ShoppingCartItem> shoppingCart) => Checkout.ShoppingCartIsRecurringAsync(shoppingCart);
        public Task<IList<string>> AddToCartAsync(Customer customer, Product product, ShoppingCartType shoppingCartType, int storeId, string attributesXml = null,
            decimal customerEnteredPrice = 0, DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool addRequiredProducts = true) =>
            Checkout.AddToCartAsync(customer, product, shoppingCartType, storeId, attributesXml, customerEnteredPrice, rentalStartDate, rentalEndDate, quantity, addRequiredProducts);
        public Task<IList<string>> UpdateShoppingCartItemAsync(Customer customer, int shoppingCartItemId, string attributesXml, decimal customerEnteredPrice,
            DateTime? rentalStartDate = null, DateTime? rentalEndDate = null, int quantity = 1, bool resetCheckoutData = true) =>
            Checkout.UpdateShoppingCartItemAsync(customer, shoppingCartItemId, attributesXml, customerEnteredPrice, rentalStartDate, rentalEndDate, quantity, resetCheckoutData);
        public Task<IList<string>> GetShoppingCartWarningsAsync(IList<ShoppingCartItem> shoppingCart, string checkoutAttributesXml, bool validateCheckoutAttributes) =>
            Checkout.GetShoppingCartWarningsAsync(shoppingCart, checkoutAttributesXml, validateCheckoutAttributes);
    }
}

namespace Nop.Services.Tax
{
    public partial interface ITaxService
    {
        Task<(decimal price, decimal taxRate)> GetShippingPriceAsync(decimal price, Customer customer);
        Task<(decimal price, decimal taxRate)> GetPaymentMethodAdditionalFeeAsync(decimal price, Customer customer);
        Task<(VatNumberStatus vatNumberStatus, string name, string address)> GetVatNumberStatusAsync(string fullVatNumber);
    }

    /// <summary>No tax; a VAT number is empty, or valid when it is a two-letter country code and digits.</summary>
    public partial class TaxService
    {
        public Task<(decimal price, decimal taxRate)> GetShippingPriceAsync(decimal price, Customer customer) => Task.FromResult((price, 0m));
        public Task<(decimal price, decimal taxRate)> GetPaymentMethodAdditionalFeeAsync(decimal price, Customer customer) => Task.FromResult((price, 0m));
        public Task<(VatNumberStatus vatNumberStatus, string name, string address)> GetVatNumberStatusAsync(string fullVatNumber)
        {
            var number = (fullVatNumber ?? string.Empty).Replace(" ", string.Empty);
            // The status comes from the format alone, after spaces are removed. "DE 123 456 789"
            // becomes "DE123456789" and is Valid, while "123" is Invalid. No name or address is
            // returned, whereas nopCommerce can check the number online and return both.
            var status = number.Length == 0 ? VatNumberStatus.Empty :
                System.Text.RegularExpressions.Regex.IsMatch(number, "^[A-Za-z]{2}[0-9A-Za-z]{2,12}$") ? VatNumberStatus.Valid : VatNumberStatus.Invalid;
            return Task.FromResult((status, (string)null, (string)null));
        }
    }
}

namespace Nop.Services.Catalog
{
    public partial interface IPriceFormatter
    {
        Task<string> FormatShippingPriceAsync(decimal price, bool showCurrency);
        Task<string> FormatPaymentMethodAdditionalFeeAsync(decimal price, bool showCurrency);
    }

    public partial class PriceFormatter
    {
        public Task<string> FormatShippingPriceAsync(decimal price, bool showCurrency) => FormatPriceAsync(price, showCurrency, false);
        public Task<string> FormatPaymentMethodAdditionalFeeAsync(decimal price, bool showCurrency) => FormatPriceAsync(price, showCurrency, false);
    }

    public partial interface IProductService
    {
        Task<bool> HasAnyDownloadableProductAsync(int[] productIds);
    }

    public partial class ProductService
    {
        public Task<bool> HasAnyDownloadableProductAsync(int[] productIds) => Task.FromResult(_productRepository.Table.Any(p => productIds.Contains(p.Id) && p.IsDownload));
    }
}

namespace Nop.Services.Localization
{
    public partial interface ILocalizationService
    {
        Task<string> GetLocalizedFriendlyNameAsync<TPlugin>(TPlugin plugin, int languageId, bool returnDefaultValue = true) where TPlugin : IPlugin;
    }

    /// <summary>A plugin's friendly name from the resource "Plugins.FriendlyName.{SystemName}", else its descriptor's.</summary>
    public partial class LocalizationService
    {
        public async Task<string> GetLocalizedFriendlyNameAsync<TPlugin>(TPlugin plugin, int languageId, bool returnDefaultValue = true) where TPlugin : IPlugin
        {
            var name = await GetResourceAsync("Plugins.FriendlyName." + plugin.PluginDescriptor.SystemName, languageId, false, string.Empty, true);
            return string.IsNullOrEmpty(name) && returnDefaultValue ? plugin.PluginDescriptor.FriendlyName : name;
        }
    }
}

namespace Nop.Services.Payments
{
    public enum PaymentMethodType { Unknown = 0, Standard = 10, Redirection = 15, Button = 20 }

    public enum RecurringPaymentType { NotSupported = 0, Manual = 10, Automatic = 20 }

    public class ProcessPaymentRequest
    {
        public int StoreId { get; set; }
        public int CustomerId { get; set; }
        public Guid OrderGuid { get; set; }
        public DateTime? OrderGuidGeneratedOnUtc { get; set; }
        public decimal OrderTotal { get; set; }
        public string PaymentMethodSystemName { get; set; }
        public Dictionary<string, object> CustomValues { get; set; } = new();
    }

    public class ProcessPaymentResult
    {
        public IList<string> Errors { get; set; } = new List<string>();
        public PaymentStatus NewPaymentStatus { get; set; } = PaymentStatus.Pending;
    }

    public class PostProcessPaymentRequest
    {
        public Order Order { get; set; }
    }

    public interface IPaymentMethod : IPlugin
    {
        PaymentMethodType PaymentMethodType { get; }
        RecurringPaymentType RecurringPaymentType { get; }
        bool SkipPaymentInfo { get; }
        Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest);
        Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest);
        Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart);
        Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart);
        Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form);
        Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form);
        string GetPublicViewComponentName();
        Task<string> GetPaymentMethodDescriptionAsync();
    }

    /// <summary>The stand-in's own payment method: pay on receipt. An order placed with it stays unpaid (pending).</summary>
    public class StandInPaymentMethod : BasePlugin, IPaymentMethod
    {
        public const string SystemName = "Payments.StandIn";

        public override PluginDescriptor PluginDescriptor { get; set; } = new() { SystemName = SystemName, FriendlyName = "Pay on receipt", Installed = true };
        public PaymentMethodType PaymentMethodType => PaymentMethodType.Standard;
        public RecurringPaymentType RecurringPaymentType => RecurringPaymentType.NotSupported;
        public bool SkipPaymentInfo => false;
        public Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest) => Task.FromResult(new ProcessPaymentResult { NewPaymentStatus = PaymentStatus.Pending });
        public Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest) => Task.CompletedTask;
        public Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart) => Task.FromResult(false);
        public Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart) => Task.FromResult(0m);
        public Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form) => Task.FromResult<IList<string>>(new List<string>());
        public Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form) => Task.FromResult(new ProcessPaymentRequest());
        public string GetPublicViewComponentName() => "PaymentStandIn";
        public Task<string> GetPaymentMethodDescriptionAsync() => Task.FromResult("You pay when the order arrives.");
    }

    public interface IPaymentPluginManager
    {
        Task<IList<IPaymentMethod>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, int countryId = 0);
        Task<IPaymentMethod> LoadPluginBySystemNameAsync(string systemName, Customer customer = null, int storeId = 0);
        bool IsPluginActive(IPaymentMethod paymentMethod);
        Task<string> GetPluginLogoUrlAsync(IPaymentMethod paymentMethod);
    }

    public class PaymentPluginManager : IPaymentPluginManager
    {
        private readonly PaymentSettings _paymentSettings;
        private readonly IEnumerable<IPaymentMethod> _paymentMethods;

        public PaymentPluginManager(PaymentSettings paymentSettings, IEnumerable<IPaymentMethod> paymentMethods)
        {
            _paymentSettings = paymentSettings;
            _paymentMethods = paymentMethods;
        }

        /// <summary>
        /// customer, storeId and countryId are ignored, so the only filter is the
        /// ActivePaymentMethodSystemNames list. nopCommerce also filters by store mapping, customer
        /// roles and country restrictions.
        /// </summary>
        public Task<IList<IPaymentMethod>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, int countryId = 0) =>
            Task.FromResult<IList<IPaymentMethod>>(_paymentMethods.Where(IsPluginActive).ToList());

        public Task<IPaymentMethod> LoadPluginBySystemNameAsync(string systemName, Customer customer = null, int storeId = 0) =>
            Task.FromResult(_paymentMethods.FirstOrDefault(m => m.PluginDescriptor.SystemName.Equals(systemName ?? string.Empty, StringComparison.InvariantCultureIgnoreCase)));

        public bool IsPluginActive(IPaymentMethod paymentMethod) =>
            paymentMethod != null && _paymentSettings.ActivePaymentMethodSystemNames.Contains(paymentMethod.PluginDescriptor.SystemName, StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// A fixed path is returned without looking for the file. nopCommerce searches the plugin
        /// folder for a logo file.
        /// </summary>
        public Task<string> GetPluginLogoUrlAsync(IPaymentMethod paymentMethod) => Task.FromResult($"/Plugins/{paymentMethod.PluginDescriptor.SystemName}/logo.jpg");
    }

    public interface IPaymentService
    {
        Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart, string paymentMethodSystemName);
        Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest);
        Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest);
    }

    public class PaymentService : IPaymentService
    {
        private readonly IPaymentPluginManager _paymentPluginManager;

        public PaymentService(IPaymentPluginManager paymentPluginManager) => _paymentPluginManager = paymentPluginManager;

        public async Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart, string paymentMethodSystemName) =>
            await _paymentPluginManager.LoadPluginBySystemNameAsync(paymentMethodSystemName) is IPaymentMethod method ? Math.Max(await method.GetAdditionalHandlingFeeAsync(cart), 0) : 0;

        public async Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest)
        {
            var method = await _paymentPluginManager.LoadPluginBySystemNameAsync(processPaymentRequest.PaymentMethodSystemName);
            // A missing or inactive method becomes an error result here, where nopCommerce throws.
            // This method has no zero-total shortcut of its own; nopCommerce's PaymentService
            // returns Paid for a zero total.
            if (method == null || !_paymentPluginManager.IsPluginActive(method))
                return new ProcessPaymentResult { Errors = { "Payment method couldn't be loaded" } };
            return await method.ProcessPaymentAsync(processPaymentRequest);
        }

        public async Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest)
        {
            // The order's payment status is not looked at, so a paid order still reaches the
            // method. nopCommerce's PostProcessPaymentAsync returns early for a paid order.
            if (await _paymentPluginManager.LoadPluginBySystemNameAsync(postProcessPaymentRequest.Order.PaymentMethodSystemName) is IPaymentMethod method)
                await method.PostProcessPaymentAsync(postProcessPaymentRequest);
        }
    }
}

namespace Nop.Services.Shipping
{
    public class GetShippingOptionResponse
    {
        public IList<ShippingOption> ShippingOptions { get; set; } = new List<ShippingOption>();
        public IList<string> Errors { get; set; } = new List<string>();
        public bool Success => !Errors.Any();
    }

    public class GetPickupPointsResponse
    {
        public IList<PickupPoint> PickupPoints { get; set; } = new List<PickupPoint>();
        public IList<string> Errors { get; set; } = new List<string>();
        public bool Success => !Errors.Any();
    }

    public interface IShippingRateComputationMethod : IPlugin
    {
        Task<GetShippingOptionResponse> GetShippingOptionsAsync(IList<ShoppingCartItem> cart, Address shippingAddress);
    }

    /// <summary>The stand-in's own shipping method: "Ground", a rate for each item of the cart (ShippingSettings.StandInRatePerItem).</summary>
    public class StandInShippingMethod : BasePlugin, IShippingRateComputationMethod
    {
        private readonly ShippingSettings _shippingSettings;

        public StandInShippingMethod(ShippingSettings shippingSettings) => _shippingSettings = shippingSettings;

        public override PluginDescriptor PluginDescriptor { get; set; } = new() { SystemName = "Shipping.StandIn", FriendlyName = "Ground shipping", Installed = true };

        public Task<GetShippingOptionResponse> GetShippingOptionsAsync(IList<ShoppingCartItem> cart, Address shippingAddress)
        {
            var response = new GetShippingOptionResponse();
            if (shippingAddress == null)
                response.Errors.Add("Shipping address is not set");
            else
                response.ShippingOptions.Add(new ShippingOption
                {
                    Name = "Ground",
                    Description = "Delivered in 3 to 5 days",
                    Rate = cart.Sum(i => i.Quantity) * _shippingSettings.StandInRatePerItem,
                    ShippingRateComputationMethodSystemName = PluginDescriptor.SystemName
                });
            return Task.FromResult(response);
        }
    }

    public interface IShippingPluginManager
    {
        Task<IList<IShippingRateComputationMethod>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, string systemName = null);
    }

    public interface IPickupPointProvider : IPlugin
    {
        Task<GetPickupPointsResponse> GetPickupPointsAsync(int storeId);
    }

    /// <summary>The stand-in's own pickup point provider: the store is the pickup point.</summary>
    public class StandInPickupPointProvider : BasePlugin, IPickupPointProvider
    {
        private readonly Nop.Services.Stores.IStoreService _storeService;

        public StandInPickupPointProvider(Nop.Services.Stores.IStoreService storeService) => _storeService = storeService;

        public override PluginDescriptor PluginDescriptor { get; set; } = new() { SystemName = "Pickup.StandIn", FriendlyName = "Pickup in store", Installed = true };

        public async Task<GetPickupPointsResponse> GetPickupPointsAsync(int storeId)
        {
            var response = new GetPickupPointsResponse();
            if (await _storeService.GetStoreByIdAsync(storeId) is { } store)
                response.PickupPoints.Add(new PickupPoint { Id = store.Id.ToString(), Name = store.Name, ProviderSystemName = PluginDescriptor.SystemName });
            return response;
        }
    }

    public interface IPickupPluginManager
    {
        Task<IList<IPickupPointProvider>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, string systemName = null);
    }

    /// <summary>The pickup point providers named in ShippingSettings.ActivePickupPointProviderSystemNames.</summary>
    public class PickupPluginManager : IPickupPluginManager
    {
        private readonly ShippingSettings _shippingSettings;
        private readonly IEnumerable<IPickupPointProvider> _providers;

        public PickupPluginManager(ShippingSettings shippingSettings, IEnumerable<IPickupPointProvider> providers)
        {
            _shippingSettings = shippingSettings;
            _providers = providers;
        }

        /// <summary>
        /// customer and storeId are ignored, and system names are compared with case. nopCommerce
        /// also filters providers by store and customer.
        /// </summary>
        public Task<IList<IPickupPointProvider>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, string systemName = null) =>
            Task.FromResult<IList<IPickupPointProvider>>(_providers.Where(p => _shippingSettings.ActivePickupPointProviderSystemNames.Contains(p.PluginDescriptor.SystemName)
                && (string.IsNullOrEmpty(systemName) || p.PluginDescriptor.SystemName == systemName)).ToList());
    }

    public interface IShippingService
    {
        Task<GetShippingOptionResponse> GetShippingOptionsAsync(IList<ShoppingCartItem> cart, Address shippingAddress, Customer customer = null,
            string allowedShippingRateComputationMethodSystemName = "", int storeId = 0);
        Task<GetPickupPointsResponse> GetPickupPointsAsync(int addressId, Customer customer = null, string providerSystemName = null, int storeId = 0);
    }

    /// <summary>Shipping options from the active shipping methods, pickup points from the active pickup point providers.</summary>
    public class ShippingService : IShippingService, IShippingPluginManager
    {
        private readonly ShippingSettings _shippingSettings;
        private readonly IEnumerable<IShippingRateComputationMethod> _methods;
        private readonly IPickupPluginManager _pickupPluginManager;

        public ShippingService(ShippingSettings shippingSettings, IEnumerable<IShippingRateComputationMethod> methods, IPickupPluginManager pickupPluginManager)
        {
            _shippingSettings = shippingSettings;
            _methods = methods;
            _pickupPluginManager = pickupPluginManager;
        }

        /// <summary>
        /// customer and storeId are ignored, so the only filter is the active names in
        /// ShippingSettings. nopCommerce also filters shipping methods by store and customer.
        /// </summary>
        public Task<IList<IShippingRateComputationMethod>> LoadActivePluginsAsync(Customer customer = null, int storeId = 0, string systemName = null) =>
            Task.FromResult<IList<IShippingRateComputationMethod>>(_methods.Where(m => _shippingSettings.ActiveShippingRateComputationMethodSystemNames.Contains(m.PluginDescriptor.SystemName)
                && (string.IsNullOrEmpty(systemName) || m.PluginDescriptor.SystemName == systemName)).ToList());

        public async Task<GetShippingOptionResponse> GetShippingOptionsAsync(IList<ShoppingCartItem> cart, Address shippingAddress, Customer customer = null,
            string allowedShippingRateComputationMethodSystemName = "", int storeId = 0)
        {
            var result = new GetShippingOptionResponse();
            foreach (var method in await LoadActivePluginsAsync(customer, storeId, allowedShippingRateComputationMethodSystemName))
            {
                var response = await method.GetShippingOptionsAsync(cart, shippingAddress);
                foreach (var option in response.ShippingOptions)
                    result.ShippingOptions.Add(option);
                foreach (var error in response.Errors)
                    result.Errors.Add(error);
            }
            if (result.ShippingOptions.Any())
                result.Errors.Clear();
            else if (!result.Errors.Any())
                result.Errors.Add("Shipping options could not be loaded");
            return result;
        }

        /// <summary>The pickup points of the active pickup point providers (of the one named, if any).</summary>
        public async Task<GetPickupPointsResponse> GetPickupPointsAsync(int addressId, Customer customer = null, string providerSystemName = null, int storeId = 0)
        {
            // addressId is not used, and each provider gets only the store id. nopCommerce passes
            // the address on to each pickup point provider.
            var response = new GetPickupPointsResponse();
            foreach (var provider in await _pickupPluginManager.LoadActivePluginsAsync(customer, storeId, providerSystemName))
                foreach (var point in (await provider.GetPickupPointsAsync(storeId)).PickupPoints)
                    response.PickupPoints.Add(point);
            if (!response.PickupPoints.Any())
                response.Errors.Add("No pickup points are available");
            return response;
        }
    }
}


namespace Nop.Services
{
    public static class CheckoutHostServices
    {
        /// <summary>Registers the checkout's host services.</summary>
        public static IServiceCollection AddNopHostCheckout(this IServiceCollection services)
        {
            services.AddScoped<IGenericAttributeService, GenericAttributeService>();
            services.AddScoped<IAddressService, AddressService>();
            services.AddScoped<AddressAttributeService>();
            services.AddScoped<IAddressAttributeService>(sp => sp.GetRequiredService<AddressAttributeService>());
            services.AddScoped<IAddressAttributeParser>(sp => sp.GetRequiredService<AddressAttributeService>());
            services.AddScoped<CustomerCheckoutService>();
            services.AddScoped<ICountryService, CountryService>();
            services.AddScoped<IStateProvinceService, StateProvinceService>();
            services.AddScoped<IDiscountService, DiscountService>();
            services.AddScoped<CheckoutAttributeService>();
            services.AddScoped<ICheckoutAttributeService>(sp => sp.GetRequiredService<CheckoutAttributeService>());
            services.AddScoped<ICheckoutAttributeParser>(sp => sp.GetRequiredService<CheckoutAttributeService>());
            services.AddScoped<IGiftCardService, GiftCardService>();
            services.AddScoped<IRewardPointService, RewardPointService>();
            services.AddScoped<IOrderService, OrderService>();
            services.AddScoped<IOrderTotalCalculationService, OrderTotalCalculationService>();
            services.AddScoped<IOrderProcessingService, OrderProcessingService>();
            services.AddScoped<ShoppingCartCheckoutService>();
            services.AddScoped<IPaymentMethod, StandInPaymentMethod>();
            services.AddScoped<IPaymentPluginManager, PaymentPluginManager>();
            services.AddScoped<IPaymentService, PaymentService>();
            services.AddScoped<IShippingRateComputationMethod, StandInShippingMethod>();
            services.AddScoped<IPickupPointProvider, StandInPickupPointProvider>();
            services.AddScoped<IPickupPluginManager, PickupPluginManager>();
            services.AddScoped<ShippingService>();
            services.AddScoped<IShippingService>(sp => sp.GetRequiredService<ShippingService>());
            services.AddScoped<IShippingPluginManager>(sp => sp.GetRequiredService<ShippingService>());
            return services.AddNopHostCheckoutWeb();
        }
    }
}
