/*
 * Builds the meta title, description and keywords for category, product and manufacturer pages
 * from the localized fields of one SEO template. Each method starts from the model's own meta
 * value and replaces it with the token manager's filled-in template when that localized template
 * field is not blank. Titles then fall back to the model name. Keyword methods escape quotes when
 * a pattern is set, fill the tokens, and pass the result to ProcessKeywords, which matches the
 * pattern against the page's meta title or name. The service, the template and the token manager
 * are created on first use and kept on the instance, so one helper keeps reading the template it
 * first loaded.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Web.Models.Catalog;
using ObneRia.Nop.Plugins.SmartSEO.Services;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    #region Interfaces - Implementations

    public class SmartSEOHelper : ISmartSEOHelper
    {
        /// <summary>
        /// Used to split template entries and to join generated keywords, so a keyword that itself
        /// contains a comma is treated as two entries.
        /// </summary>
        public const char KeywordsSeparator = ',';

        private ISEOTemplateService seoTemplateService;
        /// <summary>
        /// Stays null until first use, and is fetched again on each call for as long as the service
        /// keeps returning null.
        /// </summary>
        private SEOTemplate availableActiveSEOTemplate;

        private ISEOTemplateService GetSeoTemplateService()
        {
            if (this.seoTemplateService == null)
            {
                // Resolved from the engine container on first call, not passed in through a
                // constructor.
                this.seoTemplateService = EngineContext.Current.Resolve<ISEOTemplateService>();
            }

            return this.seoTemplateService;
        }

        private SEOTemplate GetAvailableActiveSeoTemplate()
        {
            if (this.availableActiveSEOTemplate == null)
            {
                // Loaded once and reused by every meta method for the life of this helper
                // instance.
                this.availableActiveSEOTemplate = this.GetSeoTemplateService().GetFirstGlobalActiveSEOTemplate();
            }

            return this.availableActiveSEOTemplate;
        }

        private ISmartSEOTokenManager smartSeoTokenManager;

        private ISmartSEOTokenManager GetSmartSEOTokenManager()
        {
            if (this.smartSeoTokenManager == null)
            {
                // Created directly with new, not resolved from the container.
                this.smartSeoTokenManager = new SmartSEOTokenManager();
            }

            return this.smartSeoTokenManager;
        }

        #region ICategorySmartSEOHelper Members

        /// <summary>
        /// Example: the template field is blank and MetaTitle is empty, so the result is Name; a
        /// template that fills in to whitespace also ends on Name.
        /// </summary>
        public string GetLocalizedTemplatedMetaTitleForCategory(CategoryModel categoryModel)
        {
            var result = categoryModel.MetaTitle;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var categoryTitlesTemplate = seoTemplate.GetLocalized(x => x.CategoryTitleSEOTemplate);

            if (!String.IsNullOrWhiteSpace(categoryTitlesTemplate))
            {
                result = this.GetSmartSEOTokenManager().GetCategoryMetaDataString(categoryModel, categoryTitlesTemplate);
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                result = categoryModel.Name;
            }

            return result;
        }

        /// <summary>
        /// Has no fallback to Name, so a blank template and a blank MetaDescription give back that
        /// blank or null value.
        /// </summary>
        public string GetLocalizedTemplatedMetaDescriptionForCategory(CategoryModel categoryModel)
        {
            string result = categoryModel.MetaDescription;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var categoryDescriptionsTemplate = seoTemplate.GetLocalized(x => x.CategoryDescriptionSEOTemplate);

            if (!String.IsNullOrWhiteSpace(categoryDescriptionsTemplate))
            {
                result = this.GetSmartSEOTokenManager().GetCategoryMetaDataString(categoryModel, categoryDescriptionsTemplate);
            }

            return result;
        }

        /// <summary>
        /// Without a keywords template the model's MetaKeywords is returned unchanged, even if a
        /// pattern is set.
        /// </summary>
        public string GetLocalizedTemplatedMetaKeywordsForCategory(CategoryModel categoryModel)
        {
            var categoryKeywordsTemplate = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.CategoryKeywordsSEOTemplate);
            var categoryKeywordsTemplateRegex = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.CategoryKeywordsSEOTemplateRegex);

            if (string.IsNullOrWhiteSpace(categoryKeywordsTemplate))
            {
                return categoryModel.MetaKeywords;
            }

            // Taken from the model before any token is filled in; this is the text the pattern is
            // matched against, not a manufacturer record.
            string productDefaultManufacturerName = GetDefaultManufacturerName(categoryModel);

            if (!string.IsNullOrWhiteSpace(categoryKeywordsTemplateRegex))
            {
                // Insert the " character so the regex can be properly validated
                categoryKeywordsTemplate = categoryKeywordsTemplate.Replace(@"""", @"\""");
            }

            // Tokens are filled after the escaping step, so only quotes typed into the template
            // are escaped, not quotes that come from token values.
            categoryKeywordsTemplate = this.GetSmartSEOTokenManager().GetCategoryMetaDataString(categoryModel, categoryKeywordsTemplate);

            return ProcessKeywords(categoryKeywordsTemplate, categoryKeywordsTemplateRegex, productDefaultManufacturerName);
        }

        #endregion

        #region IProductSmartSEOHelper Members

        public string GetLocalizedTemplatedMetaTitleForProduct(ProductDetailsModel productModel)
        {
            string result = productModel.MetaTitle;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var productTitlestemplate = seoTemplate.GetLocalized(x => x.ProductTitleSEOTemplate);

            if (!String.IsNullOrWhiteSpace(productTitlestemplate))
            {
                result = this.GetSmartSEOTokenManager().GetProductMetaDataString(productModel, productTitlestemplate);
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                result = productModel.Name;
            }

            return result;
        }

        public string GetLocalizedTemplatedMetaDescriptionForProduct(ProductDetailsModel productModel)
        {
            string result = productModel.MetaDescription;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var productDescriptionstemplate = seoTemplate.GetLocalized(x => x.ProductDescriptionSEOTemplate);

            if (!String.IsNullOrWhiteSpace(productDescriptionstemplate))
            {
                result = this.GetSmartSEOTokenManager().GetProductMetaDataString(productModel, productDescriptionstemplate);
            }

            return result;
        }

        /// <summary>
        /// Follows the same steps as the category keywords method, using the product template
        /// fields and the product's meta title or name as the match input.
        /// </summary>
        public string GetLocalizedTemplatedMetaKeywordsForProduct(ProductDetailsModel productModel)
        {
            var productKeywordsTemplate = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.ProductKeywordsSEOTemplate);
            var productKeywordsTemplateRegex = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.ProductKeywrodsSEOTemplateRegex);

            if (string.IsNullOrWhiteSpace(productKeywordsTemplate))
            {
                return productModel.MetaKeywords;
            }

            string productDefaultManufacturerName = GetDefaultManufacturerName(productModel);

            if (!string.IsNullOrWhiteSpace(productKeywordsTemplateRegex))
            {
                // Insert the " character so the regex can be properly validated
                productKeywordsTemplate = productKeywordsTemplate.Replace(@"""", @"\""");
            }

            productKeywordsTemplate = this.GetSmartSEOTokenManager().GetProductMetaDataString(productModel, productKeywordsTemplate);

            return ProcessKeywords(productKeywordsTemplate, productKeywordsTemplateRegex, productDefaultManufacturerName);
        }

        #endregion 

        #region IManufacturerSmartSEOHelper Members

        public string GetLocalizedTemplatedMetaTitleForManufacturer(ManufacturerModel manufacturerModel)
        {
            string result = manufacturerModel.MetaTitle;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var manufacturerTitleTemplate = seoTemplate.GetLocalized(x => x.ManufacturerTitleSEOTemplate);

            if (!String.IsNullOrWhiteSpace(manufacturerTitleTemplate))
            {
                result = this.GetSmartSEOTokenManager().GetManufacturerMetaDataString(manufacturerModel, manufacturerTitleTemplate);
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                result = manufacturerModel.Name;
            }

            return result;
        }

        public string GetLocalizedTemplatedMetaDescriptionForManufacturer(ManufacturerModel manufacturerModel)
        {
            string result = manufacturerModel.MetaDescription;

            var seoTemplate = this.GetAvailableActiveSeoTemplate();
            var manufacturerDescriptionTemplate = seoTemplate.GetLocalized(x => x.ManufacturerDescriptionSEOTemplate);

            if (!String.IsNullOrWhiteSpace(manufacturerDescriptionTemplate))
            {
                result = this.GetSmartSEOTokenManager().GetManufacturerMetaDataString(manufacturerModel, manufacturerDescriptionTemplate);
            }

            return result;
        }

        /// <summary>
        /// Follows the same steps as the category keywords method, using the manufacturer template
        /// fields.
        /// </summary>
        public string GetLocalizedTemplatedMetaKeywordsForManufacturer(ManufacturerModel manufacturerModel)
        {
            var manufacturerKeywordsTemplate = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.ManufacturerKeywordsSEOTemplate);
            var manufacturerKeywordsTemplateRegex = this.GetAvailableActiveSeoTemplate().GetLocalized(x => x.ManufacturerKeywordsSEOTemplateRegex);

            if (string.IsNullOrWhiteSpace(manufacturerKeywordsTemplate))
            {
                return manufacturerModel.MetaKeywords;
            }

            string manufacturerDefaultManufacturerName = GetDefaultManufacturerName(manufacturerModel);

            if (!string.IsNullOrWhiteSpace(manufacturerKeywordsTemplateRegex))
            {
                // Insert the " character so the regex can be properly validated
                manufacturerKeywordsTemplate = manufacturerKeywordsTemplate.Replace(@"""", @"\""");
            }

            manufacturerKeywordsTemplate = this.GetSmartSEOTokenManager().GetManufacturerMetaDataString(manufacturerModel, manufacturerKeywordsTemplate);

            return ProcessKeywords(manufacturerKeywordsTemplate, manufacturerKeywordsTemplateRegex, manufacturerDefaultManufacturerName);
        }

        #endregion

        /// <summary>
        /// Exposes the same separator that ProcessKeywords uses, so callers split and join keyword
        /// lists the same way.
        /// </summary>
        public char GetKeyWordsSeparator()
        {
            return KeywordsSeparator;
        }

        #region Private methods

        /// <summary>
        /// Builds the keyword list. With no pattern, the template is returned as filled in, less
        /// trailing separators. With a pattern, the pattern is matched against the page's title or
        /// name, and each separator-delimited template entry has {0} replaced by a group value, once per
        /// non-blank group. Example: entries "{0} shoes" and "buy {0}", with one group "Acme", give
        /// "acme shoes,buy acme". If the pattern does not match, the result is an empty string.
        /// </summary>
        private static string ProcessKeywords(string keywordsTemplate, string keywordsTemplateRegex, string manufacturerName)
        {
            var result = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(keywordsTemplateRegex))
            {
                // Create the regex for our products keywords templates
                var regex = new Regex(keywordsTemplateRegex);

                // Only the first match is used. Its Groups collection starts with group 0, the
                // whole matched text, so that text is always one candidate value besides the
                // captured groups.
                var regexMatches = regex.Match(manufacturerName);

                if (regexMatches.Success)
                {
                    // Split the templated metakeywords by comma
                    var keywords = keywordsTemplate.Split(new char[] { KeywordsSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    // RemoveEmptyEntries drops empty entries such as the gap in "a,,b", but
                    // entries made only of spaces are kept and processed.
                    foreach (var keyWord in keywords)
                    {
                        // Reset for each entry. A group is skipped only when it equals the last
                        // value appended for this entry. For example, groups "acme", "shoes",
                        // "acme" still append "acme" twice.
                        string temValue = string.Empty;

                        // Validate every group that the regex has identify.
                        foreach (Group matchedGroup in regexMatches.Groups)
                        {
                            // Exclude all groups that has empty string as result from the regex match. We should not add empty objects as keywords
                            // Exclude all groups that always return the same value. There might be such cases
                            if (!string.IsNullOrWhiteSpace(matchedGroup.Value) && matchedGroup.Value.ToLower().Trim() != temValue)
                            {
                                // Create the final keyword value - insert the regex identified result instead of {0}
                                // so in the keywordsTemplate we currently have....,{0},.... The {0} will be substituted by the identified 
                                // by the regex value
                                var keywordValue = keyWord.Replace("{0}", matchedGroup.Value);

                                // Append the value to the final keywords
                                result.Append(keywordValue.ToLower());
                                // Every appended keyword is followed by a separator, and the final
                                // TrimEnd removes the last one. A template entry without {0} is
                                // repeated once per accepted group.
                                result.Append(KeywordsSeparator);

                                // Remember temporary the value.
                                temValue = matchedGroup.Value.ToLower().Trim();
                            }
                        }
                    }
                }
            }
            else
            {
                // Here the template is not split or lowercased. TrimEnd still removes every
                // trailing separator, so "a,b,," becomes "a,b".
                result.Append(keywordsTemplate);
            }

            // Exclude the last "," addded. This is important because all keywords processing respects the fact that there isn't
            // additional separator at the end of the string
            return result.ToString().TrimEnd(new char[] { KeywordsSeparator });
        }

        /// <summary>
        /// Falls back to Name only when MetaTitle is null or empty. A MetaTitle of spaces is kept,
        /// unlike the IsNullOrWhiteSpace checks in the title methods.
        /// </summary>
        private static string GetDefaultManufacturerName(CategoryModel categoryModel)
        {
            string manufacturerDefaultName = categoryModel.MetaTitle;

            if (String.IsNullOrEmpty(manufacturerDefaultName))
            {
                manufacturerDefaultName = categoryModel.Name;
            }

            return manufacturerDefaultName;
        }

        /// <summary>
        /// Same fallback as the category overload: MetaTitle, or Name when MetaTitle is null or
        /// empty.
        /// </summary>
        private static string GetDefaultManufacturerName(ProductDetailsModel productModel)
        {
            string manufacturerDefaultName = productModel.MetaTitle;

            if (String.IsNullOrEmpty(manufacturerDefaultName))
            {
                manufacturerDefaultName = productModel.Name;
            }

            return manufacturerDefaultName;
        }

        /// <summary>
        /// Same fallback as the category overload: MetaTitle, or Name when MetaTitle is null or
        /// empty.
        /// </summary>
        private static string GetDefaultManufacturerName(ManufacturerModel manufacturerModel)
        {
            string manufacturerDefaultName = manufacturerModel.MetaTitle;

            if (String.IsNullOrEmpty(manufacturerDefaultName))
            {
                manufacturerDefaultName = manufacturerModel.Name;
            }

            return manufacturerDefaultName;
        }
        #endregion
    }

    #endregion
}
