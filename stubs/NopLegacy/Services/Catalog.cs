// Stand-in for the older host platform: categories, manufacturers and products over the in-memory
// repositories; changes are published as entity events. The visitor's recently viewed products.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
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
        IList<ProductCategory> GetProductCategoriesByCategoryId(int categoryId);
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

        public IList<ProductCategory> GetProductCategoriesByCategoryId(int categoryId)
        {
            return _productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).OrderBy(pc => pc.DisplayOrder).ToList();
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
        IList<ProductManufacturer> GetProductManufacturersByManufacturerId(int manufacturerId);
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
            var productManufacturers = _productManufacturerRepository.Table.Where(pm => pm.ProductId == productId).OrderBy(pm => pm.DisplayOrder).ToList();
            foreach (var productManufacturer in productManufacturers)
                productManufacturer.Manufacturer = GetManufacturerById(productManufacturer.ManufacturerId);
            return productManufacturers;
        }

        public IList<ProductManufacturer> GetProductManufacturersByManufacturerId(int manufacturerId)
        {
            return _productManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId).OrderBy(pm => pm.DisplayOrder).ToList();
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

    public interface IRecentlyViewedProductsService
    {
        IList<Product> GetRecentlyViewedProducts(int number);
        void AddProductToRecentlyViewedList(int productId);
    }

    /// <summary>
    /// The ids of the products the visitor viewed, the last one first, kept in a cookie.
    /// </summary>
    public class RecentlyViewedProductsService : IRecentlyViewedProductsService
    {
        private const string CookieName = "Nop.RecentlyViewedProducts";
        private const int MaxProducts = 10;
        private readonly IProductService _productService;

        public RecentlyViewedProductsService(IProductService productService)
        {
            _productService = productService;
        }

        private static List<int> ProductIds()
        {
            var cookie = HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies[CookieName];
            int id;
            return (cookie == null ? string.Empty : cookie.Value).Split(',')
                .Where(s => int.TryParse(s, out id)).Select(int.Parse).ToList();
        }

        public IList<Product> GetRecentlyViewedProducts(int number)
        {
            return ProductIds().Take(number).Select(_productService.GetProductById)
                .Where(p => p != null && p.Published && !p.Deleted).ToList();
        }

        public void AddProductToRecentlyViewedList(int productId)
        {
            var ids = ProductIds();
            ids.Remove(productId);
            ids.Insert(0, productId);
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(CookieName, string.Join(",", ids.Take(MaxProducts))) { Expires = DateTime.Now.AddDays(10) });
        }
    }
}
