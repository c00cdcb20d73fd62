/*
 * Rewrites the category page's meta title, description and keywords after the action has run.
 * OnActionExecuted goes on only when SmartSEO is enabled, a global active template exists and the
 * result is a view whose model is a CategoryModel. It takes templated values from the helper and
 * merges each one into the model through SetMetaData. When the page lists products and default
 * metadata may be overridden, it also appends the product names, optionally prefixed by a
 * manufacturer name, to the keywords. Services, settings and the template are fetched lazily and
 * cached on the attribute instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Web.Models.Catalog;

using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.Services;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    public class CategoryActionFilterAttribute : CatalogActionFilterAttributeBase
    {
        private ISmartSEOHelper _smartSEOHelper;
        private ISEOTemplateService _seoTemplateService;
        /// <summary>
        /// Null means "not fetched yet", so if no template exists, each read of SEOTemplate queries
        /// the service again.
        /// </summary>
        private SEOTemplate _seoTemplate;
        private SmartSEOSettings _smartSEOSettings;

        public CategoryActionFilterAttribute()
        {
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
        
        private ISEOTemplateService SEOTemplateService
        {
            get
            {
                if (_seoTemplateService == null)
                {
                    _seoTemplateService = EngineContext.Current.Resolve<ISEOTemplateService>();
                }

                return _seoTemplateService;
            }
        }
        
        private SEOTemplate SEOTemplate
        {
            get
            {
                if (_seoTemplate == null)
                {
                    // May return null when no global active template exists; the filter then
                    // leaves the page as it is.
                    _seoTemplate = this.SEOTemplateService.GetFirstGlobalActiveSEOTemplate();
                }

                return _seoTemplate;
            }
        }

        private SmartSEOSettings SmartSEOSettings
        {
            get
            {
                if (_smartSEOSettings == null)
                {
                    // Settings come from the configuration provider once and stay cached, so later
                    // setting changes are not seen by this instance.
                    _smartSEOSettings = EngineContext.Current.Resolve<IConfigurationProvider<SmartSEOSettings>>().Settings;
                }

                return _smartSEOSettings;
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // The && short-circuits, so the template is looked up only when SmartSEO is enabled.
            // Non-view results such as redirects pass through untouched.
            if (this.SmartSEOSettings.EnableSmartSEO && this.SEOTemplate != null && filterContext.Result is ViewResult)
            {
                // The as cast yields null for any other model type, which skips all rewriting.
                var model = ((ViewResult)filterContext.Result).Model as CategoryModel;
                if (model != null)
                {
                    var metaTitle = this.SmartSEOHelper.GetLocalizedTemplatedMetaTitleForCategory(model);
                    var metaDescription = this.SmartSEOHelper.GetLocalizedTemplatedMetaDescriptionForCategory(model);
                    var metaKeywords = this.SmartSEOHelper.GetLocalizedTemplatedMetaKeywordsForCategory(model);

                    // SetMetaData receives the controller's existing value and the templated
                    // value, and decides which one ends up on the model.
                    model.MetaTitle = this.SEOTemplateService.SetMetaData(model.MetaTitle, metaTitle);
                    model.MetaDescription = this.SEOTemplateService.SetMetaData(model.MetaDescription, metaDescription);
                    model.MetaKeywords = this.SEOTemplateService.SetMetaData(model.MetaKeywords, metaKeywords);

                    // Appending requires at least one product on the page and
                    // DontOverrideDefaultMetaData to be false.
                    if (model.Products.Count > 0 && !this.SmartSEOSettings.DontOverrideDefaultMetaData)
                    {
                        // Products are appended only when the keywords SetMetaData kept equal the
                        // templated keywords. If the model kept some other value, it is left
                        // alone.
                        if (model.MetaKeywords == metaKeywords)
                        {
                            string productNameLimitedKeywords = this.GetProductForKeywordsAppend(model.Products);
                            if (!string.IsNullOrWhiteSpace(productNameLimitedKeywords))
                            {
                                // Example with separator ',': keywords "shoes" and products "Red
                                // Boot" and "Blue Boot" give "shoes,red boot,blue boot".
                                model.MetaKeywords += this.SmartSEOHelper.GetKeyWordsSeparator() + productNameLimitedKeywords;
                            }
                        }
                    }
                }
            }
            
            base.OnActionExecuted(filterContext);
        }

        private string GetProductForKeywordsAppend(IEnumerable<ProductOverviewModel> products)
        {
            // The only caller has already checked EnableSmartSEO, so in practice the result
            // depends on the template's AppendProductsToKeywordsForCategories flag.
            if (this.SmartSEOSettings.EnableSmartSEO && !this.SEOTemplate.AppendProductsToKeywordsForCategories)
            {
                return string.Empty;
            }

            var productKeywords = new StringBuilder();
            var prefixWithManufacturerName = this.SEOTemplate.PrefixProductKeywordsForCategoriesWithManufacturerName;

            // The dictionary exists only when prefixing. It caches localized names by manufacturer
            // id, so each manufacturer is localized once per call.
            Dictionary<int, string> manufacturerNames = null;
            if (prefixWithManufacturerName)
            {
                manufacturerNames = new Dictionary<int, string>();
            }
            foreach (ProductOverviewModel product in products)
            {
                // This lookup runs for every product, even when prefixing is off.
                var firstProductManufacturers = this.ManufacturerService.GetProductManufacturersByProductId(product.Id);
                // Only the first manufacturer mapping is used. A product with none gets no prefix.
                ProductManufacturer productManufacturer = firstProductManufacturers.FirstOrDefault();

                if (prefixWithManufacturerName && productManufacturer != null)
                {
                    Manufacturer manufacturer = productManufacturer.Manufacturer;

                    if (!manufacturerNames.ContainsKey(manufacturer.Id))
                    {
                        manufacturerNames.Add(manufacturer.Id, manufacturer.GetLocalized(m => m.Name));
                    }

                    productKeywords.Append(manufacturerNames[manufacturer.Id]);
                    productKeywords.Append(" ");
                }

                productKeywords.Append(product.Name);
                productKeywords.Append(this.SmartSEOHelper.GetKeyWordsSeparator());
            }

            // Removes the trailing separator(s) and lower-cases everything. For example, "Acme Red
            // Boot,Blue Boot," becomes "acme red boot,blue boot".
            return productKeywords.ToString().TrimEnd(this.SmartSEOHelper.GetKeyWordsSeparator()).ToLower();
        }
    }
}
