// Stand-in for the host platform: what the conditions library (ObneRia.Nop.Conditions) calls beyond the rest of the
// stand-in: product types and stock, specification attributes, tier and final prices, the async
// catalog, customer and vendor look-ups, entity cache consumers and the "save and continue" filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Vendors;
using Nop.Core.Events;
using Nop.Services.Events;
using Nop.Core.Infrastructure;
using Nop.Data;

namespace Nop.Core.Domain.Catalog
{
    public enum ProductType
    {
        SimpleProduct,
        GroupedProduct
    }

    public enum ManageInventoryMethod
    {
        DontManageStock,
        ManageStock
    }

    public class ProductSpecificationAttribute : BaseEntity
    {
        public int ProductId { get; set; }
        public int SpecificationAttributeOptionId { get; set; }
    }

    /// <summary>The price of a product from a quantity on, in one store (0: all stores).</summary>
    public class TierPrice : BaseEntity
    {
        public int ProductId { get; set; }
        public int StoreId { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }
}

namespace Nop.Core.Caching
{
    public static class NopEntityCacheDefaults<TEntity> where TEntity : BaseEntity
    {
        public static string AllPrefix => $"Nop.{typeof(TEntity).Name.ToLowerInvariant()}.all.";
    }
}

namespace Nop.Core
{
    public static class ConditionsWorkContextExtensions
    {
        /// <summary>The vendor the current customer acts for, if any.</summary>
        public static async Task<Vendor> GetCurrentVendorAsync(this IWorkContext workContext)
        {
            var customer = await workContext.GetCurrentCustomerAsync();
            // Returns the vendor even when it is inactive or deleted; the platform's work context
            // gives null for such a vendor.
            return customer == null || customer.VendorId == 0 ? null : await EngineContext.Current.Resolve<IRepository<Vendor>>().GetByIdAsync(customer.VendorId);
        }
    }
}

namespace Nop.Services.Caching
{
    /// <summary>Drops the cached entries that carry the entity's prefix when one is inserted, updated or deleted.</summary>
    public abstract class CacheEventConsumer<TEntity> : IConsumer<EntityInsertedEvent<TEntity>>, IConsumer<EntityUpdatedEvent<TEntity>>, IConsumer<EntityDeletedEvent<TEntity>>
        where TEntity : BaseEntity
    {
        /// <summary>
        /// Removes only the entries under the entity's "all" prefix and offers no override hook;
        /// the platform's consumer also drops the entity's by-id entries and lets subclasses clear
        /// their own keys.
        /// </summary>
        private static Task ClearAsync() => EngineContext.Current.Resolve<IStaticCacheManager>().RemoveByPrefixAsync(NopEntityCacheDefaults<TEntity>.AllPrefix);

        public Task HandleEventAsync(EntityInsertedEvent<TEntity> eventMessage) => ClearAsync();
        public Task HandleEventAsync(EntityUpdatedEvent<TEntity> eventMessage) => ClearAsync();
        public Task HandleEventAsync(EntityDeletedEvent<TEntity> eventMessage) => ClearAsync();
    }
}

namespace Nop.Services.Catalog
{
    public interface ISpecificationAttributeService
    {
        Task<SpecificationAttribute> GetSpecificationAttributeByIdAsync(int specificationAttributeId);
        Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId);
        Task<IList<SpecificationAttribute>> GetSpecificationAttributesAsync();
        Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId);
        Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId);
    }

    public class SpecificationAttributeService : ISpecificationAttributeService
    {
        private readonly IRepository<SpecificationAttribute> _attributeRepository;
        private readonly IRepository<SpecificationAttributeOption> _optionRepository;
        private readonly IRepository<ProductSpecificationAttribute> _productAttributeRepository;

        public SpecificationAttributeService(IRepository<SpecificationAttribute> attributeRepository, IRepository<SpecificationAttributeOption> optionRepository,
            IRepository<ProductSpecificationAttribute> productAttributeRepository)
        {
            _attributeRepository = attributeRepository;
            _optionRepository = optionRepository;
            _productAttributeRepository = productAttributeRepository;
        }

        public Task<SpecificationAttribute> GetSpecificationAttributeByIdAsync(int specificationAttributeId) => _attributeRepository.GetByIdAsync(specificationAttributeId);

        public Task<SpecificationAttributeOption> GetSpecificationAttributeOptionByIdAsync(int specificationAttributeOptionId) => _optionRepository.GetByIdAsync(specificationAttributeOptionId);

        public Task<IList<SpecificationAttribute>> GetSpecificationAttributesAsync() =>
            _attributeRepository.GetAllAsync(q => q.OrderBy(a => a.DisplayOrder).ThenBy(a => a.Id));

        public Task<IList<SpecificationAttributeOption>> GetSpecificationAttributeOptionsBySpecificationAttributeAsync(int specificationAttributeId) =>
            _optionRepository.GetAllAsync(q => q.Where(o => o.SpecificationAttributeId == specificationAttributeId).OrderBy(o => o.DisplayOrder).ThenBy(o => o.Id));

        public Task<IList<ProductSpecificationAttribute>> GetProductSpecificationAttributesAsync(int productId) =>
            _productAttributeRepository.GetAllAsync(q => q.Where(a => a.ProductId == productId).OrderBy(a => a.Id));
    }

    /// <summary>The async catalog look-ups, computed from the rows.</summary>
    public static class ConditionsCatalogExtensions
    {
        private static IRepository<T> Repository<T>() where T : BaseEntity => EngineContext.Current.Resolve<IRepository<T>>();

        public static Task<IList<Product>> GetAssociatedProductsAsync(this IProductService productService, int parentGroupedProductId, int storeId = 0)
        {
            var storeMappings = Repository<StoreMapping>().Table;
            return Repository<Product>().GetAllAsync(q => q.Where(p => p.ParentGroupedProductId == parentGroupedProductId && !p.Deleted && p.Published
                && (storeId == 0 || !p.LimitedToStores || storeMappings.Any(sm => sm.EntityName == nameof(Product) && sm.EntityId == p.Id && sm.StoreId == storeId)))
                .OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id));
        }

        /// <summary>
        /// Reads only the product's own StockQuantity, ignoring warehouse inventories and reserved
        /// quantities; the platform sums warehouse stock when multiple warehouses are used.
        /// </summary>
        public static Task<int> GetTotalStockQuantityAsync(this IProductService productService, Product product) =>
            Task.FromResult(product.ManageInventoryMethod == ManageInventoryMethod.ManageStock ? product.StockQuantity : 0);

        /// <summary>The tier price with the largest quantity not above the one asked for, in the store.</summary>
        public static Task<TierPrice> GetPreferredTierPriceAsync(this IProductService productService, Product product, Customer customer, Store store, int quantity) =>
            Task.FromResult(!product.HasTierPrices ? null : Repository<TierPrice>().Table
                .Where(t => t.ProductId == product.Id && (t.StoreId == 0 || t.StoreId == store.Id) && t.Quantity <= quantity)
                .OrderByDescending(t => t.Quantity).FirstOrDefault());

        public static Task<IList<Category>> GetAllCategoriesAsync(this ICategoryService categoryService, string categoryName, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false) =>
            Repository<Category>().GetAllAsync(q => q.Where(c => !c.Deleted && (showHidden || c.Published) && (string.IsNullOrEmpty(categoryName) || c.Name.Contains(categoryName)))
                .OrderBy(c => c.ParentCategoryId).ThenBy(c => c.DisplayOrder).ThenBy(c => c.Id).Skip(pageIndex * pageSize).Take(pageSize));

        /// <summary>
        /// allCategories and languageId are ignored, so names are never localized; the platform
        /// builds the breadcrumb from localized category names for the language given.
        /// </summary>
        public static Task<string> GetFormattedBreadCrumbAsync(this ICategoryService categoryService, Category category, IList<Category> allCategories = null, string separator = ">>", int languageId = 0) =>
            Task.FromResult(categoryService.GetFormattedBreadCrumb(category, separator));

        /// <summary>
        /// The price before and after discounts at the quantity (the best tier price when there is one);
        /// the stand-in store has no discounts, so both are the same and the discount amount is 0.
        /// </summary>
        public static async Task<(decimal priceWithoutDiscounts, decimal finalPrice, decimal appliedDiscountAmount, IList<object> appliedDiscounts)> GetFinalPriceAsync(
            this IPriceCalculationService priceCalculationService, Product product, Customer customer, Store store, decimal additionalCharge = decimal.Zero, bool includeDiscounts = true, int quantity = 1)
        {
            var tierPrice = await EngineContext.Current.Resolve<IProductService>().GetPreferredTierPriceAsync(product, customer, store, quantity);
            var price = (tierPrice?.Price ?? product.Price) + additionalCharge;
            return (price, price, decimal.Zero, new List<object>());
        }
    }
}

namespace Nop.Services.Customers
{
    public static class ConditionsCustomerExtensions
    {
        private static IRepository<T> Repository<T>() where T : BaseEntity => EngineContext.Current.Resolve<IRepository<T>>();

        public static Task<IList<CustomerRole>> GetAllCustomerRolesAsync(this ICustomerService customerService, bool showHidden = false) =>
            Repository<CustomerRole>().GetAllAsync(q => q.Where(r => showHidden || r.Active).OrderBy(r => r.Name));

        public static Task<CustomerRole> GetCustomerRoleByIdAsync(this ICustomerService customerService, int customerRoleId) => Repository<CustomerRole>().GetByIdAsync(customerRoleId);

        public static Task<CustomerRole> GetCustomerRoleBySystemNameAsync(this ICustomerService customerService, string systemName) =>
            Task.FromResult(Repository<CustomerRole>().Table.Where(r => r.SystemName == systemName).OrderBy(r => r.Id).FirstOrDefault());

        public static Task<IList<Customer>> GetCustomersByIdsAsync(this ICustomerService customerService, int[] customerIds) => Repository<Customer>().GetByIdsAsync(customerIds);

        public static Task<bool> IsGuestAsync(this ICustomerService customerService, Customer customer) =>
            customerService.IsInCustomerRoleAsync(customer, NopCustomerDefaults.GuestsRoleName);

        public static Task<string> GetCustomerFullNameAsync(this ICustomerService customerService, Customer customer) =>
            Task.FromResult(customer == null ? string.Empty : $"{customer.FirstName} {customer.LastName}".Trim());

        /// <summary>The customers (not deleted) in any of the roles, whose e-mail and names contain the texts given.</summary>
        public static async Task<IPagedList<Customer>> GetAllCustomersAsync(this ICustomerService customerService, int[] customerRoleIds = null, string email = null,
            string firstName = null, string lastName = null, int pageIndex = 0, int pageSize = int.MaxValue)
        {
            var roleIds = customerRoleIds ?? Array.Empty<int>();
            var roleMappings = Repository<CustomerCustomerRoleMapping>().Table;
            var customers = await Repository<Customer>().GetAllAsync(q => q.Where(c => !c.Deleted
                && (string.IsNullOrEmpty(email) || c.Email.Contains(email))
                && (string.IsNullOrEmpty(firstName) || c.FirstName.Contains(firstName))
                && (string.IsNullOrEmpty(lastName) || c.LastName.Contains(lastName))
                && (!roleIds.Any() || roleMappings.Any(m => m.CustomerId == c.Id && roleIds.Contains(m.CustomerRoleId))))
                .OrderByDescending(c => c.CreatedOnUtc).ThenBy(c => c.Id));
            return new PagedList<Customer>(customers, pageIndex, pageSize);
        }
    }
}

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    public partial record SpecificationAttributeModel : Nop.Web.Framework.Models.BaseNopEntityModel
    {
        public string Name { get; set; }
    }
}

namespace Nop.Web.Framework
{
    public static class NopHostConditionsServiceCollectionExtensions
    {
        public static IServiceCollection AddNopHostConditions(this IServiceCollection services) =>
            services.AddScoped<Nop.Services.Catalog.ISpecificationAttributeService, Nop.Services.Catalog.SpecificationAttributeService>();
    }
}
