/*
 * After the catalog's Manufacturer action, turns the buy button back on for each product in the
 * manufacturer page that has several product variants, gated on EnableOnCatalogPages and
 * EnableOnMultiProductVariants both being true. The settings and the product service are resolved
 * lazily from the engine container and cached per instance. ManufacturerActionFilterFactory
 * creates the instances.
 */
using System.Web.Mvc;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class ManufacturerActionFilterAttribute : ActionFilterAttribute
    {
        private NopAjaxCartSettings nopAjaxCartSettings;
        private IProductService _productService;
        public ManufacturerActionFilterAttribute()
        {
        }

        /// <summary>
        /// The first read resolves from the container, and later reads reuse the stored object.
        /// </summary>
        private NopAjaxCartSettings NopAjaxCartSettings
        {
            get
            {
                if (this.nopAjaxCartSettings == null)
                {
                    this.nopAjaxCartSettings =
                        EngineContext.Current.Resolve<IConfigurationProvider<NopAjaxCartSettings>>().Settings;
                }

                return this.nopAjaxCartSettings;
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
        /// Runs before the view executes, so mutating the model here changes the rendered listing.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (this.NopAjaxCartSettings.EnableOnCatalogPages &&
                this.NopAjaxCartSettings.EnableOnMultiProductVariants)
            {
                var viewResult = filterContext.Result as ViewResult;
                // Anything other than a ViewResult carrying a ManufacturerModel gives null, and
                // nothing is changed.
                var manufacturerModel = viewResult != null ? viewResult.Model as ManufacturerModel : null;
                if (manufacturerModel != null)
                {
                    foreach (var productModel in manufacturerModel.Products)
                    {
                        // One service call per listed product, because the listing model does not
                        // carry the variants.
                        var productVariants = this.ProductService.GetProductVariantsByProductId(productModel.Id, false);
                        // Example: 2 variants enables the button, while 1 variant leaves the flag
                        // as the controller set it.
                        if (productVariants.Count > 1)
                        {
                            productModel.ProductPrice.DisableBuyButton = false;
                        }
                    }
                }
            }
        }
    }
}
