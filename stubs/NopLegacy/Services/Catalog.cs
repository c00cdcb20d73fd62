// Stand-in for the older host platform: categories, manufacturers and products over the in-memory
// repositories; changes are published as entity events. The compared products are kept in a cookie.
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Events;

namespace Nop.Services.Catalog
{
    public interface ICategoryService
    {
        Category GetCategoryById(int categoryId);
        IList<Category> GetAllCategoriesByParentCategoryId(int parentCategoryId, bool showHidden = false);
        IList<ProductCategory> GetProductCategoriesByProductId(int productId, bool showHidden = false);
        void InsertCategory(Category category);
        void UpdateCategory(Category category);
        void DeleteCategory(Category category);
    }

    public class CategoryService : ICategoryService
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IEventPublisher _eventPublisher;

        public CategoryService(IRepository<Category> categoryRepository, IRepository<ProductCategory> productCategoryRepository, IEventPublisher eventPublisher)
        {
            _categoryRepository = categoryRepository;
            _productCategoryRepository = productCategoryRepository;
            _eventPublisher = eventPublisher;
        }

        public Category GetCategoryById(int categoryId)
        {
            return categoryId == 0 ? null : _categoryRepository.GetById(categoryId);
        }

        public IList<Category> GetAllCategoriesByParentCategoryId(int parentCategoryId, bool showHidden = false)
        {
            return _categoryRepository.Table
                .Where(c => c.ParentCategoryId == parentCategoryId && !c.Deleted && (showHidden || c.Published))
                .OrderBy(c => c.DisplayOrder).ToList();
        }

        public IList<ProductCategory> GetProductCategoriesByProductId(int productId, bool showHidden = false)
        {
            var productCategories = _productCategoryRepository.Table.Where(pc => pc.ProductId == productId).OrderBy(pc => pc.DisplayOrder).ToList();
            foreach (var productCategory in productCategories)
                productCategory.Category = GetCategoryById(productCategory.CategoryId);
            return productCategories.Where(pc => pc.Category != null && !pc.Category.Deleted && (showHidden || pc.Category.Published)).ToList();
        }

        public void InsertCategory(Category category)
        {
            _categoryRepository.Insert(category);
            _eventPublisher.EntityInserted(category);
        }

        public void UpdateCategory(Category category)
        {
            _categoryRepository.Update(category);
            _eventPublisher.EntityUpdated(category);
        }

        public void DeleteCategory(Category category)
        {
            category.Deleted = true;
            _categoryRepository.Update(category);
            _eventPublisher.EntityDeleted(category);
        }
    }

    public interface IManufacturerService
    {
        Manufacturer GetManufacturerById(int manufacturerId);
        IList<Manufacturer> GetAllManufacturers(bool showHidden = false);
        IList<ProductManufacturer> GetProductManufacturersByProductId(int productId);
        void InsertProductManufacturer(ProductManufacturer productManufacturer);
        void UpdateProductManufacturer(ProductManufacturer productManufacturer);
        void DeleteProductManufacturer(ProductManufacturer productManufacturer);
    }

    public class ManufacturerService : IManufacturerService
    {
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly IEventPublisher _eventPublisher;

        public ManufacturerService(IRepository<Manufacturer> manufacturerRepository, IRepository<ProductManufacturer> productManufacturerRepository, IEventPublisher eventPublisher)
        {
            _manufacturerRepository = manufacturerRepository;
            _productManufacturerRepository = productManufacturerRepository;
            _eventPublisher = eventPublisher;
        }

        public Manufacturer GetManufacturerById(int manufacturerId)
        {
            return manufacturerId == 0 ? null : _manufacturerRepository.GetById(manufacturerId);
        }

        public IList<Manufacturer> GetAllManufacturers(bool showHidden = false)
        {
            return _manufacturerRepository.Table.Where(m => !m.Deleted && (showHidden || m.Published)).OrderBy(m => m.DisplayOrder).ToList();
        }

        public IList<ProductManufacturer> GetProductManufacturersByProductId(int productId)
        {
            return _productManufacturerRepository.Table.Where(pm => pm.ProductId == productId).OrderBy(pm => pm.DisplayOrder).ToList();
        }

        public void InsertProductManufacturer(ProductManufacturer productManufacturer)
        {
            _productManufacturerRepository.Insert(productManufacturer);
            _eventPublisher.EntityInserted(productManufacturer);
        }

        public void UpdateProductManufacturer(ProductManufacturer productManufacturer)
        {
            _productManufacturerRepository.Update(productManufacturer);
            _eventPublisher.EntityUpdated(productManufacturer);
        }

        public void DeleteProductManufacturer(ProductManufacturer productManufacturer)
        {
            _productManufacturerRepository.Delete(productManufacturer);
            _eventPublisher.EntityDeleted(productManufacturer);
        }
    }

    public interface IProductService
    {
        Product GetProductById(int productId);
        IList<ProductVariant> GetProductVariantsByProductId(int productId, bool showHidden = false);
    }

    public class ProductService : IProductService
    {
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductVariant> _productVariantRepository;

        public ProductService(IRepository<Product> productRepository, IRepository<ProductVariant> productVariantRepository)
        {
            _productRepository = productRepository;
            _productVariantRepository = productVariantRepository;
        }

        public Product GetProductById(int productId)
        {
            return productId == 0 ? null : _productRepository.GetById(productId);
        }

        public IList<ProductVariant> GetProductVariantsByProductId(int productId, bool showHidden = false)
        {
            return _productVariantRepository.Table.Where(pv => pv.ProductId == productId && !pv.Deleted && (showHidden || pv.Published))
                .OrderBy(pv => pv.DisplayOrder).ToList();
        }
    }
}

namespace Nop.Services.Catalog
{
    using System;
    using System.Web;

    public interface ICompareProductsService
    {
        IList<Product> GetComparedProducts();
        void AddProductToCompareList(int productId);
    }

    /// <summary>
    /// The ids of the compared products are kept in the cookie "nop.CompareProducts" (comma-separated),
    /// the one added last first.
    /// </summary>
    public class CompareProductsService : ICompareProductsService
    {
        private const string CookieName = "nop.CompareProducts";
        private readonly HttpContextBase _httpContext;
        private readonly IProductService _productService;

        public CompareProductsService(HttpContextBase httpContext, IProductService productService)
        {
            _httpContext = httpContext;
            _productService = productService;
        }

        private List<int> GetComparedProductIds()
        {
            var cookie = _httpContext.Request.Cookies[CookieName];
            var ids = new List<int>();
            foreach (var value in (cookie == null ? string.Empty : cookie.Value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                if (int.TryParse(value, out id) && !ids.Contains(id))
                    ids.Add(id);
            }
            return ids;
        }

        public IList<Product> GetComparedProducts()
        {
            return GetComparedProductIds().Select(_productService.GetProductById)
                .Where(p => p != null && p.Published && !p.Deleted).ToList();
        }

        public void AddProductToCompareList(int productId)
        {
            var ids = GetComparedProductIds();
            ids.Remove(productId);
            ids.Insert(0, productId);
            _httpContext.Response.Cookies.Set(new HttpCookie(CookieName, string.Join(",", ids)) { Expires = DateTime.Now.AddDays(10) });
        }
    }
}
