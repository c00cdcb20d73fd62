/*
 * Rewrites the product details page's meta title, description and keywords after the action has
 * run. It proceeds only when SmartSEO is enabled, a global active template exists and the view's
 * model is a ProductDetailsModel. It then merges each templated value into the model through
 * SetMetaData. Unlike the category and manufacturer filters, it does not cache the template and
 * never appends anything to the keywords. The helper, template service and settings are created or
 * resolved lazily and cached per attribute instance.
 */
using System.Web.Mvc;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Models.Catalog;

using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.Services;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    public class ProductActionFilterAttribute : CatalogActionFilterAttributeBase
    {
        private ISEOTemplateService _seoTemplateService;
        private IProductService _productService;
        private ISmartSEOHelper _smartSEOHelper;
        private SmartSEOSettings _smartSEOSettings;

        public ProductActionFilterAttribute()
        {
        }

        /// <summary>
        /// The setter lets a different template service be supplied. Setting null makes the next
        /// read resolve one from the container again.
        /// </summary>
        internal new ISEOTemplateService SEOTemplateService
        {
            get
            {
                if (_seoTemplateService == null)
                {
                    _seoTemplateService = EngineContext.Current.Resolve<ISEOTemplateService>();
                }

                return _seoTemplateService;
            }
            set
            {
                _seoTemplateService = value;
            }
        }

        /// <summary>
        /// Follows the same lazy-resolve and settable pattern as the other services.
        /// </summary>
        internal new IProductService ProductService
        {
            get
            {
                if (_productService == null)
                {
                    _productService = EngineContext.Current.Resolve<IProductService>();
                }

                return _productService;
            }
            set
            {
                _productService = value;
            }
        }
        
        private ISmartSEOHelper SmartSEOHelper
        {
            get
            {
                if (_smartSEOHelper == null)
                {
                    // The helper is constructed directly rather than resolved from the container.
                    _smartSEOHelper = new SmartSEOHelper();
                }

                return _smartSEOHelper;
            }
        }
        
        private SmartSEOSettings SmartSEOSettings
        {
            get
            {
                if (_smartSEOSettings == null)
                {
                    // Settings are read once per instance, so later setting changes are not seen
                    // by this object.
                    _smartSEOSettings = EngineContext.Current.Resolve<IConfigurationProvider<SmartSEOSettings>>().Settings;
                }

                return _smartSEOSettings;
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // The template is fetched afresh on every execution and used only as a gate.
            // Short-circuiting means that fetch happens only when SmartSEO is enabled.
            if (this.SmartSEOSettings.EnableSmartSEO && this.SEOTemplateService.GetFirstGlobalActiveSEOTemplate() != null && filterContext.Result is ViewResult)
            {
                // Any other model type yields null and leaves the page untouched.
                var model = ((ViewResult)filterContext.Result).Model as ProductDetailsModel;
                if (model != null)
                {
                    var metaTitle = this.SmartSEOHelper.GetLocalizedTemplatedMetaTitleForProduct(model);
                    var metaDescription = this.SmartSEOHelper.GetLocalizedTemplatedMetaDescriptionForProduct(model);
                    var metaKeywords = this.SmartSEOHelper.GetLocalizedTemplatedMetaKeywordsForProduct(model);

                    // Each field is merged independently: SetMetaData receives the controller's
                    // value and the templated one and returns the value the page will use.
                    model.MetaTitle = this.SEOTemplateService.SetMetaData(model.MetaTitle, metaTitle);
                    model.MetaDescription = this.SEOTemplateService.SetMetaData(model.MetaDescription, metaDescription);
                    model.MetaKeywords = this.SEOTemplateService.SetMetaData(model.MetaKeywords, metaKeywords);
                }
            }

            // Reached on every path, so the base filter behaviour runs whether or not metadata was
            // changed.
            base.OnActionExecuted(filterContext);
        }
    }
}
