// Stand-in for the host platform: the catalog lookups the suite's product widgets call (searches,
// featured, new, homepage, cross-sells, best sellers, recently viewed), store and ACL checks, and
// the public vendor, manufacturer and sub-category models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Tax;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;

namespace Nop.Core.Domain.Catalog
{
    public class CrossSellProduct : BaseEntity
    {
        public int ProductId1 { get; set; }
        public int ProductId2 { get; set; }
    }

    public class RelatedProduct : BaseEntity
    {
        public int ProductId1 { get; set; }
        public int ProductId2 { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Core.Domain.Vendors
{
    public class VendorSettings : Nop.Core.Configuration.ISettings
    {
        public int VendorsBlockItemsToDisplay { get; set; }
        public bool AllowCustomersToContactVendors { get; set; }
        public bool ShowVendorOnProductDetailsPage { get; set; } = true;
    }
}

namespace Nop.Core.Domain.Tax
{
    public enum TaxDisplayType
    {
        IncludingTax = 0,
        ExcludingTax = 10
    }
}

namespace Nop.Core
{
    public partial interface IWorkContext
    {
        Task<TaxDisplayType> GetTaxDisplayTypeAsync();
    }
}

namespace Nop.Web.Framework
{
    public partial class WebWorkContext
    {
        /// <summary>The sample store charges no tax, so prices show without it.</summary>
        public Task<TaxDisplayType> GetTaxDisplayTypeAsync() => Task.FromResult(TaxDisplayType.ExcludingTax);
    }
}

namespace Nop.Services.Security
{
    using Nop.Services.Customers;

    public interface IAclService
    {
        Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;
    }

    /// <summary>An entity not subject to ACL, or allowed to one of the current customer's roles.</summary>
    public class AclService : IAclService
    {
        private readonly IRepository<AclRecord> _aclRepository;
        private readonly ICustomerService _customerService;
        private readonly IWorkContext _workContext;

        public AclService(IRepository<AclRecord> aclRepository, ICustomerService customerService, IWorkContext workContext)
        {
            _aclRepository = aclRepository;
            _customerService = customerService;
            _workContext = workContext;
        }

        public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported
        {
            if (entity == null)
                return false;
            if (!entity.SubjectToAcl)
                return true;
            var roleIds = await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync());
            var entityName = typeof(TEntity).Name;
            return _aclRepository.Table.Any(a => a.EntityName == entityName && a.EntityId == entity.Id && roleIds.Contains(a.CustomerRoleId));
        }
    }
}

namespace Nop.Services.Catalog
{
    public interface IProductTemplateService
    {
    }

    /// <summary>The services whose members the suite does not call.</summary>
    public class CatalogServicesWithoutMembers : IProductTemplateService
    {
    }

    public partial interface IProductService
    {
        Task<IPagedList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue, IList<int> categoryIds = null,
            IList<int> manufacturerIds = null, int storeId = 0, int vendorId = 0, int warehouseId = 0, ProductType? productType = null,
            bool visibleIndividuallyOnly = false, bool excludeFeaturedProducts = false, decimal? priceMin = null, decimal? priceMax = null,
            int productTagId = 0, string keywords = null, bool searchDescriptions = false, bool searchManufacturerPartNumber = true,
            bool searchSku = true, bool searchProductTags = false, int languageId = 0, IList<SpecificationAttributeOption> filteredSpecOptions = null,
            ProductSortingEnum orderBy = ProductSortingEnum.Position, bool showHidden = false, bool? overridePublished = null);
        Task<IList<Product>> GetProductsMarkedAsNewAsync(int storeId = 0);
        Task<IList<Product>> GetCategoryFeaturedProductsAsync(int categoryId, int storeId = 0);
        Task<IList<Product>> GetManufacturerFeaturedProductsAsync(int manufacturerId, int storeId = 0);
        Task<IList<Product>> GetAllProductsDisplayedOnHomepageAsync();
        Task<IList<Product>> GetCrossSellProductsByShoppingCartAsync(IList<ShoppingCartItem> cart, int numberOfProducts);
        Task<IList<RelatedProduct>> GetRelatedProductsByProductId1Async(int productId1, bool showHidden = false);
    }

    public partial class ProductService
    {
        private static T Resolve<T>() where T : class => EngineContext.Current.Resolve<T>();

        /// <summary>Published, not deleted, available now, in the store: the store's visible products.</summary>
        private IQueryable<Product> VisibleProducts(int storeId)
        {
            var now = DateTime.UtcNow;
            var storeMappings = Resolve<IRepository<StoreMapping>>().Table;
            return _productRepository.Table.Where(p => p.Published && !p.Deleted &&
                (p.AvailableStartDateTimeUtc == null || p.AvailableStartDateTimeUtc < now) &&
                (p.AvailableEndDateTimeUtc == null || p.AvailableEndDateTimeUtc > now) &&
                (storeId == 0 || !p.LimitedToStores || storeMappings.Any(sm => sm.EntityName == nameof(Product) && sm.EntityId == p.Id && sm.StoreId == storeId)));
        }

        /// <summary>
        /// Ignores warehouseId, productType, productTagId, languageId,
        /// searchManufacturerPartNumber, searchProductTags and filteredSpecOptions, and applies no
        /// ACL filter; keywords are matched only against the name, the exact SKU and, when asked,
        /// the descriptions. The platform's search also filters by warehouse, product type, tag and
        /// specification options, searches localized values, tags and manufacturer part numbers,
        /// and restricts results by the current customer's roles.
        /// </summary>
        public Task<IPagedList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue, IList<int> categoryIds = null,
            IList<int> manufacturerIds = null, int storeId = 0, int vendorId = 0, int warehouseId = 0, ProductType? productType = null,
            bool visibleIndividuallyOnly = false, bool excludeFeaturedProducts = false, decimal? priceMin = null, decimal? priceMax = null,
            int productTagId = 0, string keywords = null, bool searchDescriptions = false, bool searchManufacturerPartNumber = true,
            bool searchSku = true, bool searchProductTags = false, int languageId = 0, IList<SpecificationAttributeOption> filteredSpecOptions = null,
            ProductSortingEnum orderBy = ProductSortingEnum.Position, bool showHidden = false, bool? overridePublished = null)
        {
            var query = showHidden ? _productRepository.Table.Where(p => !p.Deleted) : VisibleProducts(storeId);
            if (overridePublished.HasValue)
                query = query.Where(p => p.Published == overridePublished.Value);
            var categories = categoryIds?.Where(id => id != 0).ToList();
            if (categories?.Count > 0)
                query = query.Where(p => _productCategoryRepository.Table.Any(pc => pc.ProductId == p.Id && categories.Contains(pc.CategoryId) && (!excludeFeaturedProducts || !pc.IsFeaturedProduct)));
            var manufacturers = manufacturerIds?.Where(id => id != 0).ToList();
            if (manufacturers?.Count > 0)
                query = query.Where(p => Resolve<IRepository<ProductManufacturer>>().Table.Any(pm => pm.ProductId == p.Id && manufacturers.Contains(pm.ManufacturerId) && (!excludeFeaturedProducts || !pm.IsFeaturedProduct)));
            if (vendorId > 0)
                query = query.Where(p => p.VendorId == vendorId);
            if (visibleIndividuallyOnly)
                query = query.Where(p => p.VisibleIndividually);
            if (priceMin.HasValue)
                query = query.Where(p => p.Price >= priceMin.Value);
            if (priceMax.HasValue)
                query = query.Where(p => p.Price <= priceMax.Value);
            if (!string.IsNullOrWhiteSpace(keywords))
                query = query.Where(p => p.Name.Contains(keywords) || (searchSku && p.Sku == keywords) ||
                    (searchDescriptions && (p.ShortDescription.Contains(keywords) || p.FullDescription.Contains(keywords))));
            query = orderBy switch
            {
                ProductSortingEnum.NameAsc => query.OrderBy(p => p.Name),
                ProductSortingEnum.NameDesc => query.OrderByDescending(p => p.Name),
                ProductSortingEnum.PriceAsc => query.OrderBy(p => p.Price),
                ProductSortingEnum.PriceDesc => query.OrderByDescending(p => p.Price),
                ProductSortingEnum.CreatedOn => query.OrderByDescending(p => p.CreatedOnUtc).ThenByDescending(p => p.Id),
                _ => query.OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id)
            };
            return query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Keeps every visible product flagged MarkAsNew, whatever its mark-as-new start and end
        /// dates, and returns all of them; the platform honours that date window and caps the list
        /// at the catalog's new-products count.
        /// </summary>
        public Task<IList<Product>> GetProductsMarkedAsNewAsync(int storeId = 0) =>
            Task.FromResult<IList<Product>>(VisibleProducts(storeId).Where(p => p.MarkAsNew).OrderByDescending(p => p.CreatedOnUtc).ThenBy(p => p.Id).ToList());

        public Task<IList<Product>> GetCategoryFeaturedProductsAsync(int categoryId, int storeId = 0) =>
            Task.FromResult<IList<Product>>(VisibleProducts(storeId)
                .Where(p => _productCategoryRepository.Table.Any(pc => pc.ProductId == p.Id && pc.CategoryId == categoryId && pc.IsFeaturedProduct))
                .OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id).ToList());

        public Task<IList<Product>> GetManufacturerFeaturedProductsAsync(int manufacturerId, int storeId = 0) =>
            Task.FromResult<IList<Product>>(VisibleProducts(storeId)
                .Where(p => Resolve<IRepository<ProductManufacturer>>().Table.Any(pm => pm.ProductId == p.Id && pm.ManufacturerId == manufacturerId && pm.IsFeaturedProduct))
                .OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id).ToList());

        public Task<IList<Product>> GetAllProductsDisplayedOnHomepageAsync() =>
            Task.FromResult<IList<Product>>(_productRepository.Table.Where(p => p.Published && !p.Deleted && p.ShowOnHomepage).OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id).ToList());

        public Task<IList<RelatedProduct>> GetRelatedProductsByProductId1Async(int productId1, bool showHidden = false)
        {
            var visible = VisibleProducts(0);
            return Resolve<IRepository<RelatedProduct>>().GetAllAsync(q => q.Where(r => r.ProductId1 == productId1 && (showHidden || visible.Any(p => p.Id == r.ProductId2)))
                .OrderBy(r => r.DisplayOrder).ThenBy(r => r.Id));
        }

        /// <summary>Products sold with the cart's products, not in the cart, up to the number.</summary>
        public Task<IList<Product>> GetCrossSellProductsByShoppingCartAsync(IList<ShoppingCartItem> cart, int numberOfProducts)
        {
            var cartProductIds = cart.Select(i => i.ProductId).Distinct().ToList();
            var crossSellIds = Resolve<IRepository<CrossSellProduct>>().Table.Where(c => cartProductIds.Contains(c.ProductId1)).OrderBy(c => c.Id)
                .Select(c => c.ProductId2).ToList().Where(id => !cartProductIds.Contains(id)).Distinct().ToList();
            var products = VisibleProducts(0).Where(p => crossSellIds.Contains(p.Id)).ToList();
            return Task.FromResult<IList<Product>>(crossSellIds.Select(id => products.FirstOrDefault(p => p.Id == id)).Where(p => p != null).Take(numberOfProducts).ToList());
        }
    }

    public partial interface ICategoryService
    {
        Task<IList<Category>> GetAllCategoriesDisplayedOnHomepageAsync(bool showHidden = false);
    }

    public partial class CategoryService
    {
        /// <summary>
        /// Performs no ACL or store-mapping check; the platform drops categories that the current
        /// customer's roles or the current store may not see unless showHidden is set.
        /// </summary>
        public Task<IList<Category>> GetAllCategoriesDisplayedOnHomepageAsync(bool showHidden = false) =>
            _categoryRepository.GetAllAsync(q => q.Where(c => c.ShowOnHomepage && !c.Deleted && (showHidden || c.Published)).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id));
    }

    public partial interface IManufacturerService
    {
        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);
        Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false);
        Task<IPagedList<Manufacturer>> GetAllManufacturersAsync(string manufacturerName = "", int storeId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, bool? overridePublished = null);
    }

    public partial class ManufacturerService
    {
        public Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId) => _manufacturerRepository.GetByIdAsync(manufacturerId);

        /// <summary>
        /// showHidden is ignored, so links to unpublished or deleted manufacturers come back too;
        /// the platform leaves those out unless showHidden is set.
        /// </summary>
        public Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false) =>
            EngineContext.Current.Resolve<IRepository<ProductManufacturer>>().GetAllAsync(q => q.Where(pm => pm.ProductId == productId).OrderBy(pm => pm.DisplayOrder).ThenBy(pm => pm.Id));

        /// <summary>
        /// overridePublished is ignored here, and so is ACL; the platform uses overridePublished to
        /// pick only published or only unpublished manufacturers.
        /// </summary>
        public Task<IPagedList<Manufacturer>> GetAllManufacturersAsync(string manufacturerName = "", int storeId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, bool? overridePublished = null)
        {
            var storeMappings = EngineContext.Current.Resolve<IRepository<StoreMapping>>().Table;
            var query = _manufacturerRepository.Table.Where(m => !m.Deleted && (showHidden || m.Published) &&
                (string.IsNullOrEmpty(manufacturerName) || m.Name.Contains(manufacturerName)) &&
                (storeId == 0 || !m.LimitedToStores || storeMappings.Any(sm => sm.EntityName == nameof(Manufacturer) && sm.EntityId == m.Id && sm.StoreId == storeId)));
            return query.OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToPagedListAsync(pageIndex, pageSize);
        }
    }

    public interface IRecentlyViewedProductsService
    {
        Task<IList<Product>> GetRecentlyViewedProductsAsync(int number);
        Task AddProductToRecentlyViewedListAsync(int productId);
    }

    /// <summary>The ids of the products a visitor viewed, newest first, kept in a cookie.</summary>
    public class RecentlyViewedProductsService : IRecentlyViewedProductsService
    {
        public const string CookieName = ".Nop.RecentlyViewedProducts";
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IProductService _productService;

        public RecentlyViewedProductsService(IHttpContextAccessor httpContextAccessor, IProductService productService)
        {
            _httpContextAccessor = httpContextAccessor;
            _productService = productService;
        }

        private List<int> GetProductIds()
        {
            var value = _httpContextAccessor.HttpContext?.Request.Cookies[CookieName] ?? string.Empty;
            return value.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => int.TryParse(v, out var id) ? id : 0).Where(id => id > 0).Distinct().ToList();
        }

        public async Task<IList<Product>> GetRecentlyViewedProductsAsync(int number)
        {
            var products = await _productService.GetProductsByIdsAsync(GetProductIds().Take(number).ToArray());
            return products.Where(p => p.Published && !p.Deleted).ToList();
        }

        public Task AddProductToRecentlyViewedListAsync(int productId)
        {
            var ids = GetProductIds();
            ids.Remove(productId);
            ids.Insert(0, productId);
            // Keeps at most 10 ids and sets no cookie expiry, so the cookie lasts for the browser
            // session. It also stores ids even when the feature is switched off. The platform
            // takes the cap and the cookie lifetime from catalog settings and does nothing when
            // recently viewed products are disabled.
            _httpContextAccessor.HttpContext?.Response.Cookies.Append(CookieName, string.Join(",", ids.Take(10)));
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Vendors
{
    public partial interface IVendorService
    {
        Task<IPagedList<Vendor>> GetAllVendorsAsync(string name = "", string email = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
    }

    public partial class VendorService
    {
        public Task<IPagedList<Vendor>> GetAllVendorsAsync(string name = "", string email = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false) =>
            _vendorRepository.Table.Where(v => !v.Deleted && (showHidden || v.Active) && (string.IsNullOrEmpty(name) || v.Name.Contains(name)) && (string.IsNullOrEmpty(email) || v.Email.Contains(email)))
                .OrderBy(v => v.DisplayOrder).ThenBy(v => v.Id).ToPagedListAsync(pageIndex, pageSize);
    }
}

namespace Nop.Web.Models.Catalog
{
    public partial record VendorModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public bool AllowCustomersToContactVendors { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
        public PictureModel PictureModel { get; set; } = new();
    }

    public partial record ManufacturerModel
    {
        public PictureModel PictureModel { get; set; } = new();
    }

    public partial record CategoryModel
    {
        public PictureModel PictureModel { get; set; } = new();

        public partial record SubCategoryModel : BaseNopEntityModel
        {
            public string Name { get; set; }
            public string SeName { get; set; }
            public string Description { get; set; }
            public PictureModel PictureModel { get; set; } = new();
        }
    }
}
