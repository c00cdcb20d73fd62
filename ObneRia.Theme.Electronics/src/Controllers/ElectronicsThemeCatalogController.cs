/*
 * Builds the category breadcrumb partial for category and product pages. The child action reads
 * categoryId and productId from the route data. When a product is found, its first category
 * replaces the route category. The code then walks up through parent categories while each one
 * exists, is not deleted and is published, and reverses the list so the root comes first. It fills
 * a CategoryBreadcrumbModel with localized names and SE names. Without a usable starting category,
 * it returns a model with the breadcrumb switched off.
 */
namespace ObneRia.Theme.Electronics.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using global::Nop.Core.Domain.Catalog;
    using global::Nop.Services.Catalog;
    using global::Nop.Services.Localization;
    using global::Nop.Services.Seo;
    using ObneRia.Theme.Electronics.Models.Catalog;
    using ObneRia.Theme.Electronics.Models.Common;

    public class ElectronicsThemeCatalogController : Controller
    {
        #region Private members

        private readonly ICategoryService categoryService;
        private readonly IProductService productService;
        private readonly CatalogSettings catalogSettings;
        #endregion

        #region Constructors
        
        public ElectronicsThemeCatalogController(ICategoryService categoryService,
                                                 IProductService productService,
                                                 CatalogSettings catalogSettings)
	    {
            this.categoryService = categoryService;
            this.productService = productService;
            this.catalogSettings = catalogSettings;
	    }

        #endregion

        #region Actions

        /// <summary>
        /// Can only be rendered from inside another view, not requested directly by URL.
        /// </summary>
        [ChildActionOnly]
        public ActionResult CategoryBreadcrumb()
        {
            // A missing or non-numeric route value leaves the id at 0, because TryParse also sets
            // 0 when it fails.
            int categoryId = 0;
            if (this.RouteData.Values.ContainsKey("categoryId"))
            {
                int.TryParse(this.RouteData.Values["categoryId"].ToString(), out categoryId);
            }

            Category category = this.categoryService.GetCategoryById(categoryId);
                
            int productId = 0;
            if (this.RouteData.Values.ContainsKey("productId"))
            {
                int.TryParse(this.RouteData.Values["productId"].ToString(), out productId);
            }

            Product product = this.productService.GetProductById(productId);
            
            // On a product page the breadcrumb follows the product's first ProductCategories
            // entry, not the category in the route.
            if (product != null)
            {
                ProductCategory productCategory = product.ProductCategories.FirstOrDefault();
                if (productCategory != null)
                {
                    category = this.categoryService.GetCategoryById(productCategory.CategoryId);
                }
            }
            
            // Check if there is valid information
            if (category != null && category.Deleted == false && category.Published == true)
            {
                var breadcrumbCategoriesList = new List<Category>();
                
                // The walk stops at the first parent that is missing, deleted or unpublished, so
                // an unpublished parent hides itself and everything above it. Example: Phones has
                // parent Electronics, and Electronics has parent id 0. If looking up 0 finds no
                // category, the list is Phones, Electronics.
                while (category != null && category.Deleted == false && category.Published == true)
                {
                    breadcrumbCategoriesList.Add(category);
                    category = this.categoryService.GetCategoryById(category.ParentCategoryId);
                }

                // Reversing puts the root first. In the example the order becomes Electronics,
                // Phones.
                breadcrumbCategoriesList.Reverse();

                var model = new CategoryBreadcrumbModel()
                {
                    DisplayCategoryBreadcrumb = this.catalogSettings.CategoryBreadcrumbEnabled
                };

                // When the catalog setting is off, the list stays empty but the model is still
                // returned, so the product name can still be shown.
                if (model.DisplayCategoryBreadcrumb)
                {
                    foreach (var categoryInBreadcrumb in breadcrumbCategoriesList)
                    {
                        model.CategoryBreadcrumb.Add(
                            new CategoryModel()
                            {
                                Id = categoryInBreadcrumb.Id,
                                Name = categoryInBreadcrumb.GetLocalized(x => x.Name),
                                SeName = categoryInBreadcrumb.GetSeName()
                            });
                    }
                }

                if (product != null)
                {
                    // Only DisplayName is set, so SeName stays null and Id stays 0.
                    model.Product = new CompareProductsProductModel { DisplayName = product.GetLocalized(x => x.Name)};
                }

                return PartialView(model);
            }

            // Reached when there is no category, or the starting category is deleted or
            // unpublished.
            var emptyModel = new CategoryBreadcrumbModel()
            {
                DisplayCategoryBreadcrumb = false
            };

            return PartialView(emptyModel);
        }
        #endregion
    }
}
