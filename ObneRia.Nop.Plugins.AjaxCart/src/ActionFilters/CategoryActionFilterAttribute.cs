/*
 * After the catalog's Category action runs, turns the buy button back on for each listed product
 * that has more than one product variant. It does this only while both EnableOnCatalogPages and
 * EnableOnMultiProductVariants are on. The settings and the product service are fetched from the
 * engine container on first use and then kept in fields. Instances come from
 * CategoryActionFilterFactory.
 */
using System.Web.Mvc;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Models.Catalog;
using System.Web.Routing;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class CategoryActionFilterAttribute : ActionFilterAttribute
    {
        private NopAjaxCartSettings nopAjaxCartSetters;
        private IProductService _productService;

        public CategoryActionFilterAttribute()
        {
        }

        /// <summary>
        /// Resolved on first read, after which the cached object is returned, so the constructor
        /// needs no container.
        /// </summary>
        private NopAjaxCartSettings NopAjaxCartSettings
        {
            get
            {
                if (this.nopAjaxCartSetters == null)
                {
                    this.nopAjaxCartSetters =
                        EngineContext.Current.Resolve<IConfigurationProvider<NopAjaxCartSettings>>().Settings;
                }

                return this.nopAjaxCartSetters;
            }
        }

        private IProductService ProductService
        {
            get
            {
                if (_productService == null) _productService = EngineContext.Current.Resolve<IProductService>();
                return _productService;
            }
        }

        /// <summary>
        /// Runs after the action but before the view result executes, so changes to the model reach
        /// the rendered page.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (this.NopAjaxCartSettings.EnableOnCatalogPages &&
                this.NopAjaxCartSettings.EnableOnMultiProductVariants)
            {
                var viewResult = filterContext.Result as ViewResult;
                // A redirect, a partial view or a model that is not a CategoryModel yields null
                // here, and the response is left untouched.
                var categoryModel = viewResult != null ? viewResult.Model as CategoryModel : null;
                if (categoryModel != null)
                {
                    foreach (var productModel in categoryModel.Products)
                    {
                        // Productvariants are not passed with the model so we need to read them again
                        var productVariants = this.ProductService.GetProductVariantsByProductId(productModel.Id, false);
                        // Example: a product with 3 variants gets its button enabled, while one
                        // with 1 keeps whatever value the controller set.
                        if (productVariants.Count > 1)
                        {
                            // Only ever set to false, so this filter never disables a button.
                            productModel.ProductPrice.DisableBuyButton = false;
                        }
                    }
                }
            }
        }
    }
}
