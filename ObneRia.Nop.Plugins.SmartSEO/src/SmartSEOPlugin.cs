/*
 * Sets up the SmartSEO admin plugin. It passes one menu entry, the group name, the image path and
 * the database context to the base admin plugin class. On install, InstallAdditionalSettings saves
 * one default SEO template marked Active and Global, the kind of template the helper's lookup asks
 * for.
 */
using System.Collections.Generic;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Plugins.SmartSEO.Database;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.Services;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    public class SmartSEOPlugin : BaseAdminPluginnorveRia
    {
        #region Ctor
        /// <summary>
        /// The database context is handed to the base class, and this constructor does nothing
        /// else.
        /// </summary>
        public SmartSEOPlugin(NopSmartSEOObjectContext dbContext)
            : base(MenuItems, PluginConstants.GroupName, PluginConstants.PluginImagePath, dbContext)
        {
        }
        #endregion

        /// <summary>
        /// Static, so it is set up before any instance exists and can be passed to the base
        /// constructor call.
        /// </summary>
        private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>()
        {
            new MenuItemnorveRia()
            {
                SubMenuName = PluginConstants.SEOTemplatesSubMenu,
                SubMenuRelativePath="Admin/SmartSEO/Configure"
            }
        };

        /// <summary>
        /// The title and description fields for categories, products and manufacturers share one
        /// template constant, except the product description. Product keywords reuse the category
        /// keyword constant, but no product keyword pattern is set here, so product keywords skip
        /// the pattern-driven expansion unless a pattern is added later.
        /// </summary>
        protected override void InstallAdditionalSettings()
        {
            // Resolved from the engine container at install time, because the plugin does not
            // receive the service through its constructor.
            var seoTemplateService = EngineContext.Current.Resolve<ISEOTemplateService>();

            SEOTemplate defaultSearchTemplate = new SEOTemplate()
            {
                CategoryTitleSEOTemplate = PluginConstants.Categories_SEOTileTemplate,
                CategoryDescriptionSEOTemplate = PluginConstants.Categories_SEOTileTemplate,
                AppendProductsToKeywordsForCategories = true,
                PrefixProductKeywordsForCategoriesWithManufacturerName = true,
                CategoryKeywordsSEOTemplate = PluginConstants.Categories_KeywordsTemplate,
                CategoryKeywordsSEOTemplateRegex = PluginConstants.Categories_KeywordsRegexTemplate,
                ProductTitleSEOTemplate = PluginConstants.Categories_SEOTileTemplate,
                ProductDescriptionSEOTemplate = PluginConstants.Products_SEODescriptionTemplate,
                ProductKeywordsSEOTemplate = PluginConstants.Categories_KeywordsTemplate,
                // For manufacturers
                ManufacturerTitleSEOTemplate = PluginConstants.Categories_SEOTileTemplate,
                ManufacturerDescriptionSEOTemplate = PluginConstants.Categories_SEOTileTemplate,
                AppendProductsToKeywordsForManufacturers = true,
                PrefixProductKeywordsForManufacturersWithManufacturerName = true,
                ManufacturerKeywordsSEOTemplate = PluginConstants.Categories_KeywordsTemplate,
                ManufacturerKeywordsSEOTemplateRegex = PluginConstants.Categories_KeywordsRegexTemplate,
                Active = true,
                Global = true,
            };

            // Insert it in the database
            seoTemplateService.InsertSEOTemplate(defaultSearchTemplate);
        }
    }

}
