using Nop.Core;
using Nop.Core.Domain.Localization;

namespace ObneRia.Nop.Plugins.SmartSEO.Domain
{
    /// <summary>
    /// One row holds all templates for categories, products and manufacturers; translations are
    /// stored apart as localized values keyed by this entity's Id.
    /// </summary>
    public class SEOTemplate : BaseEntity, ILocalizedEntity
    {
        #region Public properties

        #region Category

        /// <summary>
        /// Gets or sets the category title SEO template.
        /// </summary>
        /// <value>
        /// The category title SEO template.
        /// </value>
        public string CategoryTitleSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the category description SEO template.
        /// </summary>
        /// <value>
        /// The category description SEO template.
        /// </value>
        public string CategoryDescriptionSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [append products to keywords for categories].
        /// </summary>
        /// <value>
        /// <c>true</c> if [append products to keywords for categories]; otherwise, <c>false</c>.
        /// </value>
        public bool AppendProductsToKeywordsForCategories { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [prefix product keywords for categories with manufacturer name].
        /// </summary>
        /// <value>
        /// <c>true</c> if [prefix product keywords for categories with manufacturer name]; otherwise, <c>false</c>.
        /// </value>
        public bool PrefixProductKeywordsForCategoriesWithManufacturerName { get; set; }

        /// <summary>
        /// Gets or sets the category keywords SEO template.
        /// </summary>
        /// <value>
        /// The category keywords SEO template.
        /// </value>
        public string CategoryKeywordsSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the category keywords SEO template regex.
        /// </summary>
        /// <value>
        /// The category keywords SEO template regex.
        /// </value>
        public string CategoryKeywordsSEOTemplateRegex { get; set; }

        #endregion

        #region Product

        /// <summary>
        /// Gets or sets the product title SEO template.
        /// </summary>
        /// <value>
        /// The product title SEO template.
        /// </value>
        public string ProductTitleSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product description SEO template.
        /// </summary>
        /// <value>
        /// The product description SEO template.
        /// </value>
        public string ProductDescriptionSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product keywords SEO template.
        /// </summary>
        /// <value>
        /// The product keywords SEO template.
        /// </value>
        public string ProductKeywordsSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product keywrods SEO template regex.
        /// </summary>
        /// <value>
        /// The product keywrods SEO template regex.
        /// </value>
        public string ProductKeywrodsSEOTemplateRegex { get; set; }

        #endregion

        #region Manufacturer

        /// <summary>
        /// Gets or sets the manufacturer title SEO template.
        /// </summary>
        /// <value>
        /// The manufacturer title SEO template.
        /// </value>
        public string ManufacturerTitleSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer description SEO template.
        /// </summary>
        /// <value>
        /// The manufacturer description SEO template.
        /// </value>
        public string ManufacturerDescriptionSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [append products to keywords for manufacturers].
        /// </summary>
        /// <value>
        /// <c>true</c> if [append products to keywords for manufacturers]; otherwise, <c>false</c>.
        /// </value>
        public bool AppendProductsToKeywordsForManufacturers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [prefix product keywords for manufacturers with manufacturer name].
        /// </summary>
        /// <value>
        /// <c>true</c> if [prefix product keywords for manufacturers with manufacturer name]; otherwise, <c>false</c>.
        /// </value>
        public bool PrefixProductKeywordsForManufacturersWithManufacturerName { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer keywords SEO template.
        /// </summary>
        /// <value>
        /// The manufacturer keywords SEO template.
        /// </value>
        public string ManufacturerKeywordsSEOTemplate { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer keywords SEO template regex.
        /// </summary>
        /// <value>
        /// The manufacturer keywords SEO template regex.
        /// </value>
        public string ManufacturerKeywordsSEOTemplateRegex { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether [global].
        /// </summary>
        /// <value>
        /// <c>true</c> if [global]; otherwise, <c>false</c>.
        /// </value>
        public bool Global { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SEOTemplate"/> is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool Active { get; set; }

        #endregion
    }
}
