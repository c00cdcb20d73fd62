/*
 * Rewrites the manufacturer page's meta title, description and keywords after the action has run.
 * It follows the same path as the category filter: check that SmartSEO is enabled, a global active
 * template exists and the result is a view holding a ManufacturerModel. It then merges the
 * templated values through SetMetaData and, under the same conditions, appends the listed products
 * to the keywords. The append step is governed by the template's manufacturer flags rather than
 * its category flags. Helper, service, template and settings are created or resolved lazily and
 * cached on this attribute instance.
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
    public class ManufacturerActionFilterAttribute : CatalogActionFilterAttributeBase
    {
        private ISmartSEOHelper _smartSEOHelper;
        private ISEOTemplateService _seoTemplateService;
        private SEOTemplate _seoTemplate;
        private SmartSEOSettings _smartSEOSettings;

        public ManufacturerActionFilterAttribute()
        {
        }

        private ISmartSEOHelper SmartSEOHelper
        {
            get
            {
                if (_smartSEOHelper == null)
                {
                    // The helper is constructed directly, not resolved from the container.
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

        /// <summary>
        /// A null result from the service is not cached, so a missing template is looked up again
        /// on each read.
        /// </summary>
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
                    // Settings are read from the configuration provider once per instance and then
                    // reused.
                    _smartSEOSettings = EngineContext.Current.Resolve<IConfigurationProvider<SmartSEOSettings>>().Settings;
                }

                return _smartSEOSettings;
            }
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Because of short-circuiting, the template is fetched only when SmartSEO is enabled.
            // Any result that is not a ViewResult is passed on unchanged.
            if (this.SmartSEOSettings.EnableSmartSEO && this.SEOTemplate != null && filterContext.Result is ViewResult)
            {
                // Pages whose model is not a ManufacturerModel fall through to the base call
                // unmodified.
                var model = ((ViewResult)filterContext.Result).Model as ManufacturerModel;
                if (model != null)
                {
                    var metaTitle = this.SmartSEOHelper.GetLocalizedTemplatedMetaTitleForManufacturer(model);
                    var metaDescription = this.SmartSEOHelper.GetLocalizedTemplatedMetaDescriptionForManufacturer(model);
                    var metaKeywords = this.SmartSEOHelper.GetLocalizedTemplatedMetaKeywordsForManufacturer(model);

                    // Each field is merged separately, so SetMetaData may keep the existing value
                    // for one field and the templated value for another.
                    model.MetaTitle = this.SEOTemplateService.SetMetaData(model.MetaTitle, metaTitle);
                    model.MetaDescription = this.SEOTemplateService.SetMetaData(model.MetaDescription, metaDescription);
                    model.MetaKeywords = this.SEOTemplateService.SetMetaData(model.MetaKeywords, metaKeywords);

                    // Product names are added only when products are listed and
                    // DontOverrideDefaultMetaData is false.
                    if (model.Products.Count > 0 && !this.SmartSEOSettings.DontOverrideDefaultMetaData)
                    {
                        // If SetMetaData kept a value other than the templated keywords, that
                        // value is not extended.
                        if (model.MetaKeywords == metaKeywords)
                        {
                            string productNameLimitedKeywords = this.GetProductForKeywordsAppend(model.Products);
                            if (!string.IsNullOrWhiteSpace(productNameLimitedKeywords))
                            {
                                // Example with separator ',': keywords "acme" and one product
                                // "Drill X" give "acme,drill x".
                                model.MetaKeywords += this.SmartSEOHelper.GetKeyWordsSeparator() + productNameLimitedKeywords;
                            }
                        }
                    }
                }
            }

            base.OnActionExecuted(filterContext);
        }

        /// <summary>
        /// Builds lower-cased product keywords, optionally prefixed by each product's first
        /// manufacturer name, as the manufacturer template flags say. Unlike the category filter it
        /// does not check EnableSmartSEO.
        /// </summary>
        private string GetProductForKeywordsAppend(IEnumerable<ProductOverviewModel> products)
        {
            // SEOTemplate is non-null here because OnActionExecuted checked it before calling this
            // method.
            if (!this.SEOTemplate.AppendProductsToKeywordsForManufacturers)
            {
                return string.Empty;
            }

            var productKeywords = new StringBuilder();
            var prefixWithManufacturerName = this.SEOTemplate.PrefixProductKeywordsForManufacturersWithManufacturerName;

            // Created only when prefixing, so it is dereferenced only inside the branch guarded by
            // the same flag.
            Dictionary<int, string> manufacturerNames = null;
            if (prefixWithManufacturerName)
            {
                manufacturerNames = new Dictionary<int, string>();
            }
            foreach (ProductOverviewModel product in products)
            {
                // One manufacturer lookup per product, made whether or not prefixing is on.
                var firstProductManufacturers = this.ManufacturerService.GetProductManufacturersByProductId(product.Id);
                // The prefix comes from the product's first mapped manufacturer. This need not be
                // the manufacturer whose page is being shown.
                ProductManufacturer productManufacturer = firstProductManufacturers.FirstOrDefault();

                if (prefixWithManufacturerName && productManufacturer != null)
                {
                    Manufacturer manufacturer = productManufacturer.Manufacturer;

                    // Caches each manufacturer's localized name by id, so repeated manufacturers
                    // are localized once per call.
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

            // TrimEnd removes every trailing separator character, then the string is lower-cased.
            // With no products the result is empty, and the caller's IsNullOrWhiteSpace check
            // skips appending.
            return productKeywords.ToString().TrimEnd(this.SmartSEOHelper.GetKeyWordsSeparator()).ToLower();
        }
    }
}
