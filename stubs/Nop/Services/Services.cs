// Stand-in for the host platform: the catalog, customer, media, SEO, topic, security, order, tax,
// directory and vendor services this repository's code calls, computed from the database rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Topics;
using Nop.Core.Domain.Vendors;
using Nop.Data;

namespace Nop.Services.Customers
{
    public static partial class NopCustomerDefaults
    {
        /// <summary>
        /// Each service reads and writes its repositories directly, with no caching and no store or
        /// access-control filtering, and arguments that drive such filtering or side work in the
        /// platform are ignored.
        /// </summary>
        public const string AdministratorsRoleName = "Administrators";
        public const string RegisteredRoleName = "Registered";
        public const string GuestsRoleName = "Guests";
    }

    public partial interface ICustomerService
    {
        Task<Customer> GetCustomerByIdAsync(int customerId);
        Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false);
        Task<IList<CustomerRole>> GetCustomerRolesAsync(Customer customer, bool showHidden = false);
        Task<bool> IsInCustomerRoleAsync(Customer customer, string customerRoleSystemName, bool onlyActiveCustomerRoles = true);
        Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true);
    }

    public partial class CustomerService : ICustomerService
    {
        private readonly IRepository<Customer> _customerRepository;
        private readonly IRepository<CustomerRole> _customerRoleRepository;
        private readonly IRepository<CustomerCustomerRoleMapping> _mappingRepository;

        public CustomerService(IRepository<Customer> customerRepository, IRepository<CustomerRole> customerRoleRepository, IRepository<CustomerCustomerRoleMapping> mappingRepository)
        {
            _customerRepository = customerRepository;
            _customerRoleRepository = customerRoleRepository;
            _mappingRepository = mappingRepository;
        }

        public Task<Customer> GetCustomerByIdAsync(int customerId) => _customerRepository.GetByIdAsync(customerId);

        public async Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false) =>
            (await GetCustomerRolesAsync(customer, showHidden)).Select(r => r.Id).ToArray();

        public Task<IList<CustomerRole>> GetCustomerRolesAsync(Customer customer, bool showHidden = false)
        {
            if (customer == null)
                return Task.FromResult<IList<CustomerRole>>(new List<CustomerRole>());
            var roles = from r in _customerRoleRepository.Table
                        join m in _mappingRepository.Table on r.Id equals m.CustomerRoleId
                        where m.CustomerId == customer.Id && (showHidden || r.Active)
                        select r;
            return Task.FromResult<IList<CustomerRole>>(roles.ToList());
        }

        public async Task<bool> IsInCustomerRoleAsync(Customer customer, string customerRoleSystemName, bool onlyActiveCustomerRoles = true) =>
            (await GetCustomerRolesAsync(customer, !onlyActiveCustomerRoles)).Any(r => r.SystemName == customerRoleSystemName);

        public Task<bool> IsAdminAsync(Customer customer, bool onlyActiveCustomerRoles = true) =>
            IsInCustomerRoleAsync(customer, NopCustomerDefaults.AdministratorsRoleName, onlyActiveCustomerRoles);
    }
}

namespace Nop.Services.Security
{
    using Nop.Services.Customers;

    public static class StandardPermissionProvider
    {
        public static readonly PermissionRecord AccessAdminPanel = new() { Name = "Access admin area", SystemName = "AccessAdminPanel", Category = "Standard" };
        public static readonly PermissionRecord ManagePlugins = new() { Name = "Admin area. Manage Plugins", SystemName = "ManagePlugins", Category = "Configuration" };
        public static readonly PermissionRecord ManageSettings = new() { Name = "Admin area. Manage Settings", SystemName = "ManageSettings", Category = "Configuration" };
        public static readonly PermissionRecord ManageBlog = new() { Name = "Admin area. Manage Blog", SystemName = "ManageBlog", Category = "Content Management" };
        public static readonly PermissionRecord ManageWidgets = new() { Name = "Admin area. Manage Widgets", SystemName = "ManageWidgets", Category = "Content Management" };
        public static readonly PermissionRecord ManageProducts = new() { Name = "Admin area. Manage Products", SystemName = "ManageProducts", Category = "Catalog" };
        public static readonly PermissionRecord DisplayPrices = new() { Name = "Public store. Display Prices", SystemName = "DisplayPrices", Category = "PublicStore" };
        public static readonly PermissionRecord EnableShoppingCart = new() { Name = "Public store. Enable shopping cart", SystemName = "EnableShoppingCart", Category = "PublicStore" };
        public static readonly PermissionRecord PublicStoreAllowNavigation = new() { Name = "Public store. Allow navigation", SystemName = "PublicStoreAllowNavigation", Category = "PublicStore" };
    }

    public interface IPermissionService
    {
        Task<IList<PermissionRecord>> GetAllPermissionRecordsAsync();
        Task<bool> AuthorizeAsync(PermissionRecord permission);
        Task<bool> AuthorizeAsync(string permissionRecordSystemName);
        Task<bool> AuthorizeAsync(string permissionRecordSystemName, Customer customer);
    }

    /// <summary>Administrators hold every permission; other roles the ones mapped to them.</summary>
    public class PermissionService : IPermissionService
    {
        private readonly IRepository<PermissionRecord> _permissionRecordRepository;
        private readonly IRepository<PermissionRecordCustomerRoleMapping> _mappingRepository;
        private readonly ICustomerService _customerService;
        private readonly IWorkContext _workContext;

        /// <summary>
        /// The localization service and static cache manager are never stored, so nothing is cached
        /// and each check queries the repositories, unlike the platform's per-role permission
        /// cache.
        /// </summary>
        public PermissionService(ICustomerService customerService,
            Nop.Services.Localization.ILocalizationService localizationService,
            IRepository<PermissionRecord> permissionRecordRepository,
            IRepository<PermissionRecordCustomerRoleMapping> mappingRepository,
            Nop.Core.Caching.IStaticCacheManager staticCacheManager,
            IWorkContext workContext)
        {
            _permissionRecordRepository = permissionRecordRepository;
            _mappingRepository = mappingRepository;
            _customerService = customerService;
            _workContext = workContext;
        }

        public virtual Task<IList<PermissionRecord>> GetAllPermissionRecordsAsync() =>
            _permissionRecordRepository.GetAllAsync(q => q.OrderBy(p => p.Name));

        public Task<bool> AuthorizeAsync(PermissionRecord permission) => AuthorizeAsync(permission?.SystemName);

        public async Task<bool> AuthorizeAsync(string permissionRecordSystemName) =>
            await AuthorizeAsync(permissionRecordSystemName, await _workContext.GetCurrentCustomerAsync());

        public async Task<bool> AuthorizeAsync(string permissionRecordSystemName, Customer customer)
        {
            if (string.IsNullOrEmpty(permissionRecordSystemName) || customer == null)
                return false;
            var roles = await _customerService.GetCustomerRolesAsync(customer);
            // Members of Administrators pass every check here without any mapping row, whereas the
            // platform grants them only the permissions mapped to their role.
            if (roles.Any(r => r.SystemName == NopCustomerDefaults.AdministratorsRoleName))
                return true;
            var roleIds = roles.Select(r => r.Id).ToList();
            return (from p in _permissionRecordRepository.Table
                    join m in _mappingRepository.Table on p.Id equals m.PermissionRecordId
                    where p.SystemName == permissionRecordSystemName && roleIds.Contains(m.CustomerRoleId)
                    select p).Any();
        }
    }
}

namespace Nop.Services.Media
{
    public interface IPictureService
    {
        Task<Picture> GetPictureByIdAsync(int pictureId);
        Task<IList<Picture>> GetPicturesByProductIdAsync(int productId, int recordsToReturn = 0);
        Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null, PictureType defaultPictureType = PictureType.Entity);
        Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null);
        Task<string> GetDefaultPictureUrlAsync(int targetSize = 0, string storeLocation = null);
        Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename, string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true);
        Task<PictureBinary> GetPictureBinaryByPictureIdAsync(int pictureId);
        Task<string> GetPictureSeNameAsync(string name);
    }

    /// <summary>Pictures kept in the database; URLs point at the host's picture route.</summary>
    public class PictureService : IPictureService
    {
        private readonly IRepository<Picture> _pictureRepository;
        private readonly IRepository<PictureBinary> _pictureBinaryRepository;
        private readonly IRepository<ProductPicture> _productPictureRepository;

        public PictureService(IRepository<Picture> pictureRepository, IRepository<PictureBinary> pictureBinaryRepository, IRepository<ProductPicture> productPictureRepository)
        {
            _pictureRepository = pictureRepository;
            _pictureBinaryRepository = pictureBinaryRepository;
            _productPictureRepository = productPictureRepository;
        }

        public Task<Picture> GetPictureByIdAsync(int pictureId) => _pictureRepository.GetByIdAsync(pictureId);

        public Task<IList<Picture>> GetPicturesByProductIdAsync(int productId, int recordsToReturn = 0)
        {
            var query = from pp in _productPictureRepository.Table
                        join p in _pictureRepository.Table on pp.PictureId equals p.Id
                        where pp.ProductId == productId
                        orderby pp.DisplayOrder, pp.Id
                        select p;
            if (recordsToReturn > 0)
                query = query.Take(recordsToReturn);
            return Task.FromResult<IList<Picture>>(query.ToList());
        }

        private static string GetExtension(string mimeType) => mimeType switch
        {
            "image/png" => "png",
            "image/gif" => "gif",
            "image/bmp" => "bmp",
            _ => "jpeg"
        };

        public async Task<string> GetPictureUrlAsync(int pictureId, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null, PictureType defaultPictureType = PictureType.Entity) =>
            (await GetPictureUrlAsync(await GetPictureByIdAsync(pictureId), targetSize, showDefaultPicture, storeLocation)).Url;

        /// <summary>
        /// Only the URL is built here, and no thumbnail file is generated; a null storeLocation
        /// becomes "/" rather than the current store's location. Example: picture 42 with
        /// SeoFilename "red-shirt", MIME type image/png, size 100 and no store location gives
        /// /images/thumbs/0000042_red-shirt_100.png.
        /// </summary>
        public async Task<(string Url, Picture Picture)> GetPictureUrlAsync(Picture picture, int targetSize = 0, bool showDefaultPicture = true, string storeLocation = null)
        {
            if (picture == null)
                return (showDefaultPicture ? await GetDefaultPictureUrlAsync(targetSize, storeLocation) : string.Empty, null);
            var seoName = string.IsNullOrEmpty(picture.SeoFilename) ? string.Empty : "_" + picture.SeoFilename;
            var size = targetSize > 0 ? "_" + targetSize : string.Empty;
            return ($"{storeLocation ?? "/"}images/thumbs/{picture.Id:0000000}{seoName}{size}.{GetExtension(picture.MimeType)}", picture);
        }

        public Task<string> GetDefaultPictureUrlAsync(int targetSize = 0, string storeLocation = null) =>
            Task.FromResult($"{storeLocation ?? "/"}images/thumbs/default-image{(targetSize > 0 ? "_" + targetSize : string.Empty)}.png");

        /// <summary>
        /// validateBinary is ignored, so the bytes are stored exactly as given and always in the
        /// database, whereas the platform can resize them and can keep them on disk.
        /// </summary>
        public async Task<Picture> InsertPictureAsync(byte[] pictureBinary, string mimeType, string seoFilename, string altAttribute = null, string titleAttribute = null, bool isNew = true, bool validateBinary = true)
        {
            var picture = new Picture { MimeType = mimeType, SeoFilename = seoFilename, AltAttribute = altAttribute, TitleAttribute = titleAttribute, IsNew = isNew };
            await _pictureRepository.InsertAsync(picture);
            await _pictureBinaryRepository.InsertAsync(new PictureBinary { PictureId = picture.Id, BinaryData = pictureBinary });
            return picture;
        }

        public Task<PictureBinary> GetPictureBinaryByPictureIdAsync(int pictureId) =>
            Task.FromResult(_pictureBinaryRepository.Table.FirstOrDefault(b => b.PictureId == pictureId));

        public Task<string> GetPictureSeNameAsync(string name) => Task.FromResult(Seo.UrlRecordService.MakeSlug(name));
    }
}

namespace Nop.Services.Seo
{
    public interface IUrlRecordService
    {
        Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity, ISlugSupported;
        Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId);
        Task<UrlRecord> GetBySlugAsync(string slug);
        Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty) where T : BaseEntity, ISlugSupported;
        Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported;
        Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords);
    }

    public class UrlRecordService : IUrlRecordService
    {
        private readonly IRepository<UrlRecord> _urlRecordRepository;

        public UrlRecordService(IRepository<UrlRecord> urlRecordRepository) => _urlRecordRepository = urlRecordRepository;

        public static string MakeSlug(string name)
        {
            // Any run of characters outside a-z and 0-9, accented letters included, becomes one
            // hyphen, so "Café Crème!" gives "caf-cr-me". The platform's slug rules instead follow
            // its SEO settings for non-western and Unicode characters.
            var slug = Regex.Replace((name ?? string.Empty).Trim().ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
            return slug;
        }

        public async Task<string> GetSeNameAsync<T>(T entity, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity, ISlugSupported =>
            entity == null ? string.Empty : await GetActiveSlugAsync(entity.Id, typeof(T).Name, languageId ?? 0);

        public Task<string> GetActiveSlugAsync(int entityId, string entityName, int languageId)
        {
            var records = _urlRecordRepository.Table.Where(r => r.EntityId == entityId && r.EntityName == entityName && r.IsActive).ToList();
            var record = records.FirstOrDefault(r => r.LanguageId == languageId) ?? records.FirstOrDefault(r => r.LanguageId == 0);
            return Task.FromResult(record?.Slug ?? string.Empty);
        }

        public Task<UrlRecord> GetBySlugAsync(string slug)
        {
            var value = (slug ?? string.Empty).ToLowerInvariant();
            return Task.FromResult(_urlRecordRepository.Table.Where(r => r.Slug == value).OrderByDescending(r => r.IsActive).ThenBy(r => r.Id).FirstOrDefault());
        }

        public Task<string> ValidateSeNameAsync<T>(T entity, string seName, string name, bool ensureNotEmpty) where T : BaseEntity, ISlugSupported
        {
            var slug = MakeSlug(string.IsNullOrWhiteSpace(seName) ? name : seName);
            if (string.IsNullOrEmpty(slug) && ensureNotEmpty)
                slug = entity.Id.ToString(CultureInfo.InvariantCulture);
            var entityName = typeof(T).Name;
            var candidate = slug;
            // Unlike the platform, reserved URL words and slug length are not checked here. A slug
            // already used by another entity yields slug-2, then slug-3, and so on.
            for (var i = 2; _urlRecordRepository.Table.Any(r => r.Slug == candidate && !(r.EntityId == entity.Id && r.EntityName == entityName)); i++)
                candidate = $"{slug}-{i}";
            return Task.FromResult(candidate);
        }

        public async Task SaveSlugAsync<T>(T entity, string slug, int languageId = 0) where T : BaseEntity, ISlugSupported
        {
            var entityName = typeof(T).Name;
            var records = _urlRecordRepository.Table.Where(r => r.EntityId == entity.Id && r.EntityName == entityName && r.LanguageId == languageId).ToList();
            foreach (var record in records.Where(r => r.IsActive && r.Slug != slug))
            {
                record.IsActive = false;
                await _urlRecordRepository.UpdateAsync(record);
            }
            var existing = records.FirstOrDefault(r => r.Slug == slug);
            if (existing == null)
                await _urlRecordRepository.InsertAsync(new UrlRecord { EntityId = entity.Id, EntityName = entityName, Slug = slug, IsActive = true, LanguageId = languageId });
            else if (!existing.IsActive)
            {
                existing.IsActive = true;
                await _urlRecordRepository.UpdateAsync(existing);
            }
        }

        public Task DeleteUrlRecordsAsync(IList<UrlRecord> urlRecords) => _urlRecordRepository.DeleteAsync(urlRecords);
    }
}

namespace Nop.Services.Topics
{
    public interface ITopicService
    {
        Task<Topic> GetTopicByIdAsync(int topicId);
        Task<Topic> GetTopicBySystemNameAsync(string systemName, int storeId = 0, bool showHidden = false);
        Task<IList<Topic>> GetAllTopicsAsync(int storeId, bool ignoreAcl = false, bool showHidden = false, bool onlyIncludedInTopMenu = false);
        Task InsertTopicAsync(Topic topic);
        Task UpdateTopicAsync(Topic topic);
        Task DeleteTopicAsync(Topic topic);
    }

    public class TopicService : ITopicService
    {
        private readonly IRepository<Topic> _topicRepository;

        public TopicService(IRepository<Topic> topicRepository) => _topicRepository = topicRepository;

        public Task<Topic> GetTopicByIdAsync(int topicId) => _topicRepository.GetByIdAsync(topicId);

        public Task<Topic> GetTopicBySystemNameAsync(string systemName, int storeId = 0, bool showHidden = false) =>
            Task.FromResult(_topicRepository.Table.Where(t => t.SystemName == systemName && (showHidden || t.Published)).OrderBy(t => t.Id).FirstOrDefault());

        /// <summary>
        /// storeId and ignoreAcl are ignored, so topics are not filtered by store mapping or access
        /// control, unlike the platform.
        /// </summary>
        public Task<IList<Topic>> GetAllTopicsAsync(int storeId, bool ignoreAcl = false, bool showHidden = false, bool onlyIncludedInTopMenu = false) =>
            _topicRepository.GetAllAsync(q => q.Where(t => (showHidden || t.Published) && (!onlyIncludedInTopMenu || t.IncludeInTopMenu)).OrderBy(t => t.DisplayOrder).ThenBy(t => t.SystemName));

        public Task InsertTopicAsync(Topic topic) => _topicRepository.InsertAsync(topic);
        public Task UpdateTopicAsync(Topic topic) => _topicRepository.UpdateAsync(topic);
        public Task DeleteTopicAsync(Topic topic) => _topicRepository.DeleteAsync(topic);
    }
}

namespace Nop.Services.Vendors
{
    public partial interface IVendorService
    {
        Task<Vendor> GetVendorByIdAsync(int vendorId);
        Vendor GetVendorById(int vendorId);
        Task<IList<Vendor>> GetVendorsByIdsAsync(int[] vendorIds);
    }

    public partial class VendorService : IVendorService
    {
        private readonly IRepository<Vendor> _vendorRepository;

        public VendorService(IRepository<Vendor> vendorRepository) => _vendorRepository = vendorRepository;

        public Task<Vendor> GetVendorByIdAsync(int vendorId) => _vendorRepository.GetByIdAsync(vendorId);
        public Vendor GetVendorById(int vendorId) => _vendorRepository.GetById(vendorId);
        public Task<IList<Vendor>> GetVendorsByIdsAsync(int[] vendorIds) => _vendorRepository.GetByIdsAsync(vendorIds);
    }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService
    {
        Task<Currency> GetCurrencyByIdAsync(int currencyId);
        Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrencyCode);
    }

    public class CurrencyService : ICurrencyService
    {
        private readonly IRepository<Currency> _currencyRepository;

        public CurrencyService(IRepository<Currency> currencyRepository) => _currencyRepository = currencyRepository;

        public Task<Currency> GetCurrencyByIdAsync(int currencyId) => _currencyRepository.GetByIdAsync(currencyId);

        /// <summary>The primary store currency has rate 1; others carry their rate to it.</summary>
        public Task<decimal> ConvertFromPrimaryStoreCurrencyAsync(decimal amount, Currency targetCurrencyCode) =>
            Task.FromResult(targetCurrencyCode == null || targetCurrencyCode.Rate == 0 ? amount : amount * targetCurrencyCode.Rate);
    }
}

namespace Nop.Services.Tax
{
    public partial interface ITaxService
    {
        Task<(decimal price, decimal taxRate)> GetProductPriceAsync(Product product, decimal price);
    }

    /// <summary>The sample store charges no tax: prices pass through at rate 0.</summary>
    public partial class TaxService : ITaxService
    {
        /// <summary>
        /// The platform's tax service applies the active tax provider and the tax settings; here no
        /// provider is consulted, whatever the product.
        /// </summary>
        public Task<(decimal price, decimal taxRate)> GetProductPriceAsync(Product product, decimal price) => Task.FromResult((price, 0m));
    }
}

namespace Nop.Services.Orders
{
    public partial interface IShoppingCartService
    {
        Task<IList<ShoppingCartItem>> GetShoppingCartAsync(Customer customer, ShoppingCartType? shoppingCartType = null, int storeId = 0, int? productId = null, DateTime? createdFromUtc = null, DateTime? createdToUtc = null);
        Task DeleteShoppingCartItemAsync(ShoppingCartItem shoppingCartItem, bool resetCheckoutData = true, bool ensureOnlyActiveCheckoutAttributes = false);
        Task InsertShoppingCartItemAsync(ShoppingCartItem item);
    }

    public partial class ShoppingCartService : IShoppingCartService
    {
        private readonly IRepository<ShoppingCartItem> _itemRepository;

        public ShoppingCartService(IRepository<ShoppingCartItem> itemRepository) => _itemRepository = itemRepository;

        public Task<IList<ShoppingCartItem>> GetShoppingCartAsync(Customer customer, ShoppingCartType? shoppingCartType = null, int storeId = 0, int? productId = null, DateTime? createdFromUtc = null, DateTime? createdToUtc = null)
        {
            if (customer == null)
                return Task.FromResult<IList<ShoppingCartItem>>(new List<ShoppingCartItem>());
            var typeId = (int?)shoppingCartType;
            return _itemRepository.GetAllAsync(q => q.Where(i => i.CustomerId == customer.Id
                && (typeId == null || i.ShoppingCartTypeId == typeId)
                && (storeId == 0 || i.StoreId == storeId)
                && (productId == null || i.ProductId == productId)
                && (createdFromUtc == null || i.CreatedOnUtc >= createdFromUtc)
                && (createdToUtc == null || i.CreatedOnUtc <= createdToUtc)).OrderBy(i => i.Id));
        }

        /// <summary>
        /// resetCheckoutData and ensureOnlyActiveCheckoutAttributes are ignored, so the customer's
        /// checkout data is left as it was, unlike the platform.
        /// </summary>
        public Task DeleteShoppingCartItemAsync(ShoppingCartItem shoppingCartItem, bool resetCheckoutData = true, bool ensureOnlyActiveCheckoutAttributes = false) =>
            _itemRepository.DeleteAsync(shoppingCartItem);

        public Task InsertShoppingCartItemAsync(ShoppingCartItem item) => _itemRepository.InsertAsync(item);
    }
}
