/*
 * Holds the SEO template values edited under the Admin.SEOTemplate resource keys. These are title,
 * description, keyword template and pattern strings for categories, products and manufacturers,
 * two options each for categories and manufacturers, and the Global and Active flags.
 * BaseNopEntityModel supplies the Id. ILocalizedModel<SEOTemplateLocalizedModel> adds the Locales
 * list of per-language entries, which repeat every field except Global and Active. SmartSEOModel
 * wraps an instance and routes its own Locales property to this list.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.Models
{
    public class SEOTemplateModel : BaseNopEntityModel, ILocalizedModel<SEOTemplateLocalizedModel>
    {
        public SEOTemplateModel()
        {
            // Starts as an empty list rather than null, so callers can add per-language entries at
            // once and can enumerate Locales without a null check.
            this.Locales = new List<SEOTemplateLocalizedModel>();
        }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryTitleSEOTemplate")]
        public string CategoryTitleSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryDescriptionSEOTemplate")]
        public string CategoryDescriptionSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.AppendProductsToKeywordsForCategories")]
        public bool AppendProductsToKeywordsForCategories { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.PrefixProductKeywordsForCategoriesWithManufacturerName")]
        public bool PrefixProductKeywordsForCategoriesWithManufacturerName { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryKeywordsSEOTemplate")]
        public string CategoryKeywordsSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryKeywordsSEOTemplateRegex")]
        public string CategoryKeywordsSEOTemplateRegex { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ProductTitleSEOTemplate")]
        public string ProductTitleSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ProductDescriptionSEOTemplate")]
        public string ProductDescriptionSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ProductKeywordsSEOTemplate")]
        public string ProductKeywordsSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ProductKeywordsSEOTemplateRegex")]
        public string ProductKeywrodsSEOTemplateRegex { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ManufacturerTitleSEOTemplate")]
        public string ManufacturerTitleSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ManufacturerDescriptionSEOTemplate")]
        public string ManufacturerDescriptionSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.AppendProductsToKeywordsForManufacturers")]
        public bool AppendProductsToKeywordsForManufacturers { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.PrefixProductKeywordsForManufacturersWithManufacturerName")]
        public bool PrefixProductKeywordsForManufacturersWithManufacturerName { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ManufacturerKeywordsSEOTemplate")]
        public string ManufacturerKeywordsSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.ManufacturerKeywordsSEOTemplateRegex")]
        public string ManufacturerKeywordsSEOTemplateRegex { get; set; }

        /// <summary>
        /// SEOTemplateService.GetFirstGlobalActiveSEOTemplate returns a stored SEOTemplate only
        /// when its Global and Active are both true. This field and Active hold the same-named
        /// values on the model.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.Global")]
        public bool Global { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.Active")]
        public bool Active { get; set; }

        /// <summary>
        /// SmartSEOModel.Locales reads and replaces this same list once its SEOTemplateModel is
        /// set, so a change made through either property is seen by both.
        /// </summary>
        public IList<SEOTemplateLocalizedModel> Locales { get; set; }
    }
}
