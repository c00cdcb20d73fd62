/*
 * Holds one language's copy of the SEO template values for categories, products and manufacturers.
 * These values are title, description and keyword template strings, a pattern string beside each
 * keyword template, and two on/off options each for categories and manufacturers. An instance is
 * one entry in the Locales list of SEOTemplateModel, or of SmartSEOModel, which forwards to that
 * list. LanguageId ties the entry to a language. Each label comes from the nopCommerce locale
 * resource named in its NopResourceDisplayName attribute. SEOTemplateModel uses the same keys, so
 * the default editor and the per-language editors show identical labels.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.Models
{
    /// <summary>
    /// Has no Id, Global or Active: those exist only on SEOTemplateModel, so they are never set per
    /// language.
    /// </summary>
    public class SEOTemplateLocalizedModel : ILocalizedModelLocal
    {
        public SEOTemplateLocalizedModel()
        { }

        /// <summary>
        /// Required by ILocalizedModelLocal; it is the only link between this set of values and a
        /// language, since the class carries no entity Id.
        /// </summary>
        public int LanguageId { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryTitleSEOTemplate")]
        public string CategoryTitleSEOTemplate { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryDescriptionSEOTemplate")]
        public string CategoryDescriptionSEOTemplate { get; set; }

        /// <summary>
        /// Products have no matching pair of options; only the category and manufacturer sections
        /// do. A new entry starts with both options false.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.AppendProductsToKeywordsForCategories")]
        public bool AppendProductsToKeywordsForCategories { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.PrefixProductKeywordsForCategoriesWithManufacturerName")]
        public bool PrefixProductKeywordsForCategoriesWithManufacturerName { get; set; }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SEOTemplate.CategoryKeywordsSEOTemplate")]
        public string CategoryKeywordsSEOTemplate { get; set; }

        /// <summary>
        /// Each keyword template has a companion pattern string, held per language just like the
        /// template text.
        /// </summary>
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
    }
}
