/*
 * After the catalog's RecentlyAddedProducts action, re-enables the buy button for each product in
 * the list that has more than one product variant, but only when EnableOnCatalogPages and
 * EnableOnMultiProductVariants are both on. The settings and the product service come lazily from
 * the engine container and are cached per instance. RecentlyAddedActionFilterFactory supplies the
 * instances.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.AjaxCart.ActionFilters
{
    public class RecentlyAddedActionFilterAttribute : ActionFilterAttribute
    {
        private NopAjaxCartSettings nopAjaxCartSettings;
        private IProductService _productService;
        public RecentlyAddedActionFilterAttribute()
        {
        }

        /// <summary>
        /// Resolved once on first access, and the stored object is returned afterwards.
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
        /// Runs before the view renders, so edits to the product models show on the page.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (this.NopAjaxCartSettings.EnableOnCatalogPages &&
                this.NopAjaxCartSettings.EnableOnMultiProductVariants)
            {
                var viewResult = filterContext.Result as ViewResult;
                // The model must be a List of ProductOverviewModel (or a subclass of that list);
                // other collection types make the cast yield null, and nothing is changed.
                var productModels = viewResult != null ? viewResult.Model as List<ProductOverviewModel> : null;
                if (productModels != null)
                {
                    foreach (var productModel in productModels)
                    {
                        var productVariants = this.ProductService.GetProductVariantsByProductId(productModel.Id, false);
                        // Example: 4 variants turns the button on, while 1 leaves the controller's
                        // value unchanged.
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
