// Stand-in for the host platform: catalog services computed from the database rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Services.Catalog
{
    public partial interface IProductService
    {
        Task<Product> GetProductByIdAsync(int productId);
        Product GetProductById(int productId);
        Task<IList<Product>> GetProductsByIdsAsync(int[] productIds);
        IList<Product> GetProductsByIds(int[] productIds);
        Product GetProductBySku(string sku);
        Task<int> GetNumberOfProductsInCategoryAsync(IList<int> categoryIds = null, int storeId = 0);
        Task InsertProductAsync(Product product);
        Task UpdateProductAsync(Product product);
    }

    public partial class ProductService : IProductService
    {
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;

        public ProductService(IRepository<Product> productRepository, IRepository<ProductCategory> productCategoryRepository, IRepository<StoreMapping> storeMappingRepository)
        {
            _productRepository = productRepository;
            _productCategoryRepository = productCategoryRepository;
            _storeMappingRepository = storeMappingRepository;
        }

        public Task<Product> GetProductByIdAsync(int productId) => _productRepository.GetByIdAsync(productId);

        public Product GetProductById(int productId) => _productRepository.GetById(productId);

        public Task<IList<Product>> GetProductsByIdsAsync(int[] productIds) => _productRepository.GetByIdsAsync(productIds);

        public IList<Product> GetProductsByIds(int[] productIds) => _productRepository.GetByIdsAsync(productIds).Result;

        public Product GetProductBySku(string sku)
        {
            sku = sku?.Trim();
            return string.IsNullOrEmpty(sku) ? null : _productRepository.Table.Where(p => !p.Deleted && p.Sku == sku).OrderBy(p => p.Id).FirstOrDefault();
        }

        public Task<int> GetNumberOfProductsInCategoryAsync(IList<int> categoryIds = null, int storeId = 0)
        {
            var ids = categoryIds?.Where(id => id != 0).ToList() ?? new List<int>();
            var query = _productRepository.Table.Where(p => p.Published && !p.Deleted);
            if (ids.Any())
                query = query.Where(p => _productCategoryRepository.Table.Any(pc => pc.ProductId == p.Id && ids.Contains(pc.CategoryId)));
            if (storeId > 0)
                query = query.Where(p => !p.LimitedToStores || _storeMappingRepository.Table.Any(sm => sm.EntityName == nameof(Product) && sm.EntityId == p.Id && sm.StoreId == storeId));
            return Task.FromResult(query.Count());
        }

        public Task InsertProductAsync(Product product) => _productRepository.InsertAsync(product);
        public Task UpdateProductAsync(Product product) => _productRepository.UpdateAsync(product);
    }

    public partial interface ICategoryService
    {
        Task<Category> GetCategoryByIdAsync(int categoryId);
        Category GetCategoryById(int categoryId);
        string GetFormattedBreadCrumb(Category category, string separator = ">>");
        Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false);
        Task<IList<Category>> GetAllCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden = false);
        Task<IList<int>> GetChildCategoryIdsAsync(int parentCategoryId, int storeId = 0, bool showHidden = false);
        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false);
    }

    public partial class CategoryService : ICategoryService
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;

        public CategoryService(IRepository<Category> categoryRepository, IRepository<ProductCategory> productCategoryRepository)
        {
            _categoryRepository = categoryRepository;
            _productCategoryRepository = productCategoryRepository;
        }

        public Task<Category> GetCategoryByIdAsync(int categoryId) => _categoryRepository.GetByIdAsync(categoryId);

        public Category GetCategoryById(int categoryId) => _categoryRepository.GetById(categoryId);

        /// <summary>The names from the top category down to this one.</summary>
        public string GetFormattedBreadCrumb(Category category, string separator = ">>")
        {
            var names = new List<string>();
            var visited = new HashSet<int>();
            while (category != null && visited.Add(category.Id))
            {
                names.Insert(0, category.Name);
                category = category.ParentCategoryId == 0 ? null : _categoryRepository.GetById(category.ParentCategoryId);
            }
            return string.Join($" {separator} ", names);
        }

        /// <summary>
        /// storeId is ignored in this stub, and so are customer access rules. nopCommerce limits
        /// the list to categories mapped to that store and open to the current customer unless
        /// showHidden is set.
        /// </summary>
        public Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false) =>
            _categoryRepository.GetAllAsync(q => q.Where(c => !c.Deleted && (showHidden || c.Published)).OrderBy(c => c.ParentCategoryId).ThenBy(c => c.DisplayOrder).ThenBy(c => c.Id));

        public Task<IList<Category>> GetAllCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden = false) =>
            _categoryRepository.GetAllAsync(q => q.Where(c => c.ParentCategoryId == parentCategoryId && !c.Deleted && (showHidden || c.Published)).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id));

        /// <summary>Ids of every category below the parent, all levels.</summary>
        public async Task<IList<int>> GetChildCategoryIdsAsync(int parentCategoryId, int storeId = 0, bool showHidden = false)
        {
            var result = new List<int>();
            // storeId is passed down the recursion but filters nothing here, so children limited
            // to other stores are returned too. nopCommerce only follows the categories available
            // in that store.
            foreach (var child in await GetAllCategoriesByParentCategoryIdAsync(parentCategoryId, showHidden))
            {
                result.Add(child.Id);
                result.AddRange(await GetChildCategoryIdsAsync(child.Id, storeId, showHidden));
            }
            return result;
        }

        /// <summary>
        /// showHidden is ignored, so mappings to unpublished or otherwise hidden categories come
        /// back as well. nopCommerce drops those unless showHidden is set.
        /// </summary>
        public Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false) =>
            _productCategoryRepository.GetAllAsync(q => q.Where(pc => pc.ProductId == productId).OrderBy(pc => pc.DisplayOrder));
    }

    public interface IProductAttributeService
    {
        Task<ProductAttribute> GetProductAttributeByIdAsync(int productAttributeId);
        Task<IList<ProductAttributeMapping>> GetProductAttributeMappingsByProductIdAsync(int productId);
        Task<IList<ProductAttributeValue>> GetProductAttributeValuesAsync(int productAttributeMappingId);
        ProductAttributeCombination GetProductAttributeCombinationBySku(string sku);
    }

    public class ProductAttributeService : IProductAttributeService
    {
        private readonly IRepository<ProductAttribute> _attributeRepository;
        private readonly IRepository<ProductAttributeMapping> _mappingRepository;
        private readonly IRepository<ProductAttributeValue> _valueRepository;

        private readonly IRepository<ProductAttributeCombination> _combinationRepository;

        public ProductAttributeService(IRepository<ProductAttribute> attributeRepository, IRepository<ProductAttributeMapping> mappingRepository,
            IRepository<ProductAttributeValue> valueRepository, IRepository<ProductAttributeCombination> combinationRepository)
        {
            _combinationRepository = combinationRepository;
            _attributeRepository = attributeRepository;
            _mappingRepository = mappingRepository;
            _valueRepository = valueRepository;
        }

        public Task<ProductAttribute> GetProductAttributeByIdAsync(int productAttributeId) => _attributeRepository.GetByIdAsync(productAttributeId);

        public Task<IList<ProductAttributeMapping>> GetProductAttributeMappingsByProductIdAsync(int productId) =>
            _mappingRepository.GetAllAsync(q => q.Where(m => m.ProductId == productId).OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id));

        public Task<IList<ProductAttributeValue>> GetProductAttributeValuesAsync(int productAttributeMappingId) =>
            _valueRepository.GetAllAsync(q => q.Where(v => v.ProductAttributeMappingId == productAttributeMappingId).OrderBy(v => v.DisplayOrder).ThenBy(v => v.Id));

        public ProductAttributeCombination GetProductAttributeCombinationBySku(string sku)
        {
            sku = sku?.Trim();
            return string.IsNullOrEmpty(sku) ? null : _combinationRepository.Table.Where(c => c.Sku == sku).OrderBy(c => c.Id).FirstOrDefault();
        }
    }

    public partial interface IManufacturerService
    {
        Manufacturer GetManufacturerById(int manufacturerId);
    }

    public partial class ManufacturerService : IManufacturerService
    {
        private readonly IRepository<Manufacturer> _manufacturerRepository;

        public ManufacturerService(IRepository<Manufacturer> manufacturerRepository) => _manufacturerRepository = manufacturerRepository;

        public Manufacturer GetManufacturerById(int manufacturerId) => _manufacturerRepository.GetById(manufacturerId);
    }

    public interface IPriceCalculationService
    {
        Task<decimal> GetProductAttributeValuePriceAdjustmentAsync(Product product, ProductAttributeValue value, Customer customer, Store store, decimal? productPrice = null, int quantity = 1);
    }

    public class PriceCalculationService : IPriceCalculationService
    {
        /// <summary>
        /// customer, store and quantity are ignored, and a percentage falls back to product.Price,
        /// so 10 percent on 19.99 gives 1.999, rounded to 2.00. nopCommerce works out the final
        /// price for that customer and store instead, and prices values linked to another product
        /// from that product.
        /// </summary>
        public Task<decimal> GetProductAttributeValuePriceAdjustmentAsync(Product product, ProductAttributeValue value, Customer customer, Store store, decimal? productPrice = null, int quantity = 1) =>
            Task.FromResult(value.PriceAdjustmentUsePercentage
                ? Math.Round((productPrice ?? product.Price) * value.PriceAdjustment / 100m, 2)
                : value.PriceAdjustment);
    }

    public partial interface IPriceFormatter
    {
        Task<string> FormatPriceAsync(decimal price);
        Task<string> FormatPriceAsync(decimal price, bool showCurrency, bool showTax);
    }

    public partial class PriceFormatter : IPriceFormatter
    {
        private readonly IWorkContext _workContext;

        public PriceFormatter(IWorkContext workContext) => _workContext = workContext;

        public Task<string> FormatPriceAsync(decimal price) => FormatPriceAsync(price, true, false);

        /// <summary>
        /// showTax is ignored, and the text is always two decimals with the currency code after it,
        /// such as 12.50 USD. nopCommerce uses the currency's own format and can add a tax suffix.
        /// </summary>
        public async Task<string> FormatPriceAsync(decimal price, bool showCurrency, bool showTax)
        {
            var text = price.ToString("0.00", CultureInfo.InvariantCulture);
            if (!showCurrency)
                return text;
            var currency = await _workContext.GetWorkingCurrencyAsync();
            return currency == null ? text : $"{text} {currency.CurrencyCode}";
        }
    }
}
