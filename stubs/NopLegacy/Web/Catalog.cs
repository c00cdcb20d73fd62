// Stand-in for the older host platform: the store's catalog controller's product page with its meta
// data, its lists of the recently added and the recently viewed products and a product added to the
// compare list (its constructor, product boxes, category and manufacturer pages are in
// CatalogController.cs); the suite's catalog action filters name this controller and its actions.
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;

namespace Nop.Web.Controllers
{
    public partial class CatalogController
    {
        private const int ListSize = 10;

        /// <summary>
        /// The product's page (its variants with their prices now, as the product boxes show them);
        /// the product becomes the visitor's last viewed.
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
                    ProductVariantPrice = new ProductDetailsModel.ProductVariantModel.ProductVariantPriceModel { Price = _priceFormatter.FormatPrice(CurrentPrice(variant)) }
                });
            _recentlyViewedProductsService.AddProductToRecentlyViewedList(productId);
            return View(model);
        }

        /// <summary>
        /// The newest products, the last added first.
        /// </summary>
        public ActionResult RecentlyAddedProducts()
        {
            var products = EngineContext.Current.Resolve<IRepository<Product>>().Table.Where(p => p.Published && !p.Deleted)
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

        [HttpPost]
        public ActionResult AddProductToCompareList(int productId)
        {
            var product = _productService.GetProductById(productId);
            if (product == null || !product.Published || product.Deleted)
                return HttpNotFound();
            _compareProductsService.AddProductToCompareList(productId);
            return RedirectToRoute("Product", new { SeName = product.GetSeName() });
        }
    }
}
