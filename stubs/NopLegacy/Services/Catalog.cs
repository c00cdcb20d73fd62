// Stand-in for the older host platform: categories, manufacturers and products over the in-memory
// repositories; changes are published as entity events. The visitor's recently viewed products and
// compared products are kept in cookies (their ids joined by "|": a comma ends a cookie for clients
// that read several cookies from one header).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Events;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// Queries skip deleted rows and, unless showHidden is set, unpublished ones, ordering by
    /// DisplayOrder. Deleting a category only flags it as deleted and updates it, while a
    /// product-manufacturer mapping is removed from its repository.
    /// </summary>
    public interface ICategoryService
    {
        Category GetCategoryById(int categoryId);
        IList<Category> GetAllCategories(bool showHidden = false);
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

        /// <summary>
        /// Every category, as a tree: each one followed by its children.
        /// </summary>
        public IList<Category> GetAllCategories(bool showHidden = false)
        {
            var categories = _categoryRepository.Table.Where(c => !c.Deleted && (showHidden || c.Published)).OrderBy(c => c.DisplayOrder).ToList();
            var tree = new List<Category>();
            void Add(int parentId)
            {
                foreach (var category in categories.Where(c => c.ParentCategoryId == parentId))
                {
                    tree.Add(category);
                    Add(category.Id);
                }
            }
            Add(0);
            return tree;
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
        IPagedList<Product> SearchProducts(int categoryId, int manufacturerId, bool? featuredProducts,
            decimal? priceMin, decimal? priceMax, int productTagId, string keywords, bool searchDescriptions,
            int languageId, IList<int> filteredSpecs, ProductSortingEnum orderBy, int pageIndex, int pageSize,
            bool loadFilterableSpecificationAttributeOptionIds, out IList<int> filterableSpecificationAttributeOptionIds,
            bool showHidden = false);
        void UpdateProductReviewTotals(Product product);
    }

    public class ProductService : IProductService
    {
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductVariant> _productVariantRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
        private readonly IRepository<CustomerContent> _customerContentRepository;

        public ProductService(IRepository<Product> productRepository, IRepository<ProductVariant> productVariantRepository,
            IRepository<ProductCategory> productCategoryRepository, IRepository<ProductManufacturer> productManufacturerRepository,
            IRepository<CustomerContent> customerContentRepository)
        {
            _productRepository = productRepository;
            _productVariantRepository = productVariantRepository;
            _productCategoryRepository = productCategoryRepository;
            _productManufacturerRepository = productManufacturerRepository;
            _customerContentRepository = customerContentRepository;
        }

        /// <summary>
        /// The products (not deleted; published unless showHidden) of a category and a manufacturer
        /// (0: any) whose name, or description when searchDescriptions is set, holds the keywords; in
        /// the order of the category's or manufacturer's mapping, then by id; one page of them.
        /// </summary>
        public IPagedList<Product> SearchProducts(int categoryId, int manufacturerId, bool? featuredProducts,
            decimal? priceMin, decimal? priceMax, int productTagId, string keywords, bool searchDescriptions,
            int languageId, IList<int> filteredSpecs, ProductSortingEnum orderBy, int pageIndex, int pageSize,
            bool loadFilterableSpecificationAttributeOptionIds, out IList<int> filterableSpecificationAttributeOptionIds,
            bool showHidden = false)
        {
            // The stub ignores featuredProducts, priceMin, priceMax, productTagId, filteredSpecs,
            // orderBy and loadFilterableSpecificationAttributeOptionIds, and it always gives an
            // empty list of option ids. nopCommerce filters by the featured flag, the price range,
            // the tag and the specification options, and sorts by orderBy.
            filterableSpecificationAttributeOptionIds = new List<int>();
            var position = new Dictionary<int, int>();
            var products = _productRepository.Table.Where(p => !p.Deleted && (showHidden || p.Published));
            if (categoryId > 0)
            {
                var mappings = _productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).ToList();
                foreach (var mapping in mappings)
                    position[mapping.ProductId] = mapping.DisplayOrder;
                products = products.Where(p => position.ContainsKey(p.Id));
            }
            if (manufacturerId > 0)
            {
                var ids = _productManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId).ToDictionary(pm => pm.ProductId, pm => pm.DisplayOrder);
                products = products.Where(p => ids.ContainsKey(p.Id));
                if (categoryId == 0)
                    position = ids;
            }
            if (!string.IsNullOrWhiteSpace(keywords))
                products = products.Where(p => Contains(p.Name, keywords) || (searchDescriptions && (Contains(p.ShortDescription, keywords) || Contains(p.FullDescription, keywords))));
            var sorted = products.OrderBy(p => position.ContainsKey(p.Id) ? position[p.Id] : 0).ThenBy(p => p.Id);
            return new PagedList<Product>(sorted.AsQueryable(), pageIndex, pageSize);
        }

        private static bool Contains(string text, string keywords)
        {
            return text != null && text.IndexOf(keywords.Trim(), System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The sums and counts of the product's approved and not approved reviews.
        /// </summary>
        public void UpdateProductReviewTotals(Product product)
        {
            var reviews = _customerContentRepository.Table.OfType<ProductReview>().Where(r => r.ProductId == product.Id).ToList();
            product.ApprovedRatingSum = reviews.Where(r => r.IsApproved).Sum(r => r.Rating);
            product.ApprovedTotalReviews = reviews.Count(r => r.IsApproved);
            product.NotApprovedRatingSum = reviews.Where(r => !r.IsApproved).Sum(r => r.Rating);
            product.NotApprovedTotalReviews = reviews.Count(r => !r.IsApproved);
            _productRepository.Update(product);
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
        /// <summary>
        /// The stub fixes the limit at 10. nopCommerce takes the number of products to keep from
        /// its catalog settings.
        /// </summary>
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
            return (cookie == null ? string.Empty : cookie.Value).Split('|')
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
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(CookieName, string.Join("|", ids.Take(MaxProducts))) { Expires = DateTime.Now.AddDays(10) });
        }
    }
}

namespace Nop.Services.Catalog
{
    public static class CategoryExtensions
    {
        /// <summary>
        /// The names of the category and its parents, the top one first, joined by " >> ".
        /// </summary>
        public static string GetCategoryBreadCrumb(this Category category, ICategoryService categoryService)
        {
            var names = new List<string>();
            for (var current = category; current != null && names.Count < 100; current = categoryService.GetCategoryById(current.ParentCategoryId))
                names.Insert(0, current.Name);
            return string.Join(" >> ", names);
        }

        /// <summary>
        /// The category's name after "--" for each of its parents.
        /// </summary>
        public static string GetCategoryNameWithPrefix(this Category category, ICategoryService categoryService)
        {
            var depth = 0;
            for (var parent = categoryService.GetCategoryById(category.ParentCategoryId); parent != null && depth < 100; parent = categoryService.GetCategoryById(parent.ParentCategoryId))
                depth++;
            return string.Concat(Enumerable.Repeat("--", depth)) + category.Name;
        }
    }
}

namespace Nop.Services.Catalog
{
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
            foreach (var value in (cookie == null ? string.Empty : cookie.Value).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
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
            // The stub keeps every compared id. nopCommerce caps the compare list at a set number
            // of products and drops the oldest.
            _httpContext.Response.Cookies.Set(new HttpCookie(CookieName, string.Join("|", ids)) { Expires = DateTime.Now.AddDays(10) });
        }
    }
}
