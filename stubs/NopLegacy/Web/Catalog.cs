// Stand-in for the older host platform: the store's catalog controller (category, manufacturer and
// product pages with their meta data, the recently added and the recently viewed products) with its
// product boxes; the suite's catalog action filters name this controller and its actions.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;

namespace Nop.Web.Controllers
{
    public class CatalogController : BaseNopController
    {
        private const int ListSize = 10;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IProductService _productService;
        private readonly IRecentlyViewedProductsService _recentlyViewedProductsService;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;

        public CatalogController(ICategoryService categoryService, IManufacturerService manufacturerService, IProductService productService,
            IRecentlyViewedProductsService recentlyViewedProductsService, IRepository<Product> productRepository,
            IRepository<ProductCategory> productCategoryRepository, IRepository<ProductManufacturer> productManufacturerRepository)
        {
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _productService = productService;
            _recentlyViewedProductsService = recentlyViewedProductsService;
            _productRepository = productRepository;
            _productCategoryRepository = productCategoryRepository;
            _productManufacturerRepository = productManufacturerRepository;
        }

        private IList<Product> Products(IEnumerable<int> productIds)
        {
            var ids = productIds.ToList();
            return _productRepository.Table.Where(p => ids.Contains(p.Id) && p.Published && !p.Deleted).ToList();
        }

        /// <summary>
        /// The boxes of the products. A box's buy button adds the product's only variant: it is
        /// hidden when the product has none or several, or when that variant's button is disabled.
        /// </summary>
        protected IList<ProductOverviewModel> PrepareProductOverviewModels(IEnumerable<Product> products)
        {
            var models = new List<ProductOverviewModel>();
            foreach (var product in products)
            {
                var variants = _productService.GetProductVariantsByProductId(product.Id);
                var model = new ProductOverviewModel { Id = product.Id, Name = product.Name, ShortDescription = product.ShortDescription, SeName = product.GetSeName() };
                model.ProductPrice.Price = variants.Count > 0 ? variants.Min(v => v.Price).ToString("0.00") : string.Empty;
                model.ProductPrice.DisableBuyButton = variants.Count != 1 || variants[0].DisableBuyButton;
                models.Add(model);
            }
            return models;
        }

        public ActionResult Category(int categoryId)
        {
            var category = _categoryService.GetCategoryById(categoryId);
            if (category == null || !category.Published || category.Deleted)
                return HttpNotFound();
            return View(new CategoryModel
            {
                Id = category.Id,
                Name = category.Name,
                Description = category.Description,
                SeName = category.GetSeName(),
                MetaTitle = category.MetaTitle,
                MetaDescription = category.MetaDescription,
                MetaKeywords = category.MetaKeywords,
                SubCategories = _categoryService.GetAllCategoriesByParentCategoryId(categoryId)
                    .Select(c => new CategoryModel { Id = c.Id, Name = c.Name, SeName = c.GetSeName() }).ToList(),
                Products = PrepareProductOverviewModels(Products(_productCategoryRepository.Table.Where(pc => pc.CategoryId == categoryId).OrderBy(pc => pc.DisplayOrder).Select(pc => pc.ProductId)))
            });
        }

        public ActionResult Manufacturer(int manufacturerId)
        {
            var manufacturer = _manufacturerService.GetManufacturerById(manufacturerId);
            if (manufacturer == null || !manufacturer.Published || manufacturer.Deleted)
                return HttpNotFound();
            return View(new ManufacturerModel
            {
                Id = manufacturer.Id,
                Name = manufacturer.Name,
                Description = manufacturer.Description,
                SeName = manufacturer.GetSeName(),
                MetaTitle = manufacturer.MetaTitle,
                MetaDescription = manufacturer.MetaDescription,
                MetaKeywords = manufacturer.MetaKeywords,
                Products = PrepareProductOverviewModels(Products(_productManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId).OrderBy(pm => pm.DisplayOrder).Select(pm => pm.ProductId)))
            });
        }

        /// <summary>
        /// The product's page (its variants with their prices); the product becomes the visitor's
        /// last viewed.
        /// </summary>
        public ActionResult Product(int productId)
        {
            var product = _productService.GetProductById(productId);
            if (product == null || !product.Published || product.Deleted)
                return HttpNotFound();
            var model = new ProductDetailsModel
            {
                Id = product.Id,
                Name = product.Name,
                ShortDescription = product.ShortDescription,
                FullDescription = product.FullDescription,
                SeName = product.GetSeName(),
                MetaTitle = product.MetaTitle,
                MetaDescription = product.MetaDescription,
                MetaKeywords = product.MetaKeywords
            };
            foreach (var variant in _productService.GetProductVariantsByProductId(productId))
                model.ProductVariantModels.Add(new ProductDetailsModel.ProductVariantModel
                {
                    Id = variant.Id,
                    Name = variant.Name,
                    Sku = variant.Sku,
                    ProductVariantPrice = new ProductDetailsModel.ProductVariantModel.ProductVariantPriceModel { Price = variant.Price.ToString("0.00", CultureInfo.InvariantCulture) }
                });
            _recentlyViewedProductsService.AddProductToRecentlyViewedList(productId);
            return View(model);
        }

        /// <summary>
        /// The newest products, the last added first.
        /// </summary>
        public ActionResult RecentlyAddedProducts()
        {
            var products = _productRepository.Table.Where(p => p.Published && !p.Deleted)
                .OrderByDescending(p => p.CreatedOnUtc).ThenByDescending(p => p.Id).Take(ListSize).ToList();
            return View(PrepareProductOverviewModels(products));
        }

        /// <summary>
        /// The products the visitor viewed, the last viewed first.
        /// </summary>
        public ActionResult RecentlyViewedProducts()
        {
            return View(PrepareProductOverviewModels(_recentlyViewedProductsService.GetRecentlyViewedProducts(ListSize)));
        }
    }
}
