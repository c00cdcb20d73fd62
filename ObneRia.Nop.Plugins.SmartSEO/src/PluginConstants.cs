using ObneRia.Nop.Plugins.SmartSEO.MVC;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    /// <summary>
    /// The plugin's names for the plugin base and its admin menu, and the templates of the default
    /// template made on install.
    /// </summary>
    public static class PluginConstants
    {
        /// <summary>
        /// The title of the plugin's node in the admin menu.
        /// </summary>
        public const string GroupName = PluginNames.PluginName;

        /// <summary>
        /// The plugin's folder (its images, resources, settings and views).
        /// </summary>
        public const string PluginImagePath = PluginNames.PluginFolderName;

        /// <summary>
        /// The resource of the admin menu item of the templates.
        /// </summary>
        public const string SEOTemplatesSubMenu = "ObneRia.NopSmartSEO.Admin.SEOTemplates";

        /// <summary>
        /// Reused for the titles and descriptions of categories, products and manufacturers, so it
        /// holds no token (each page's token set is its own): empty, the page keeps its meta data
        /// (a title falls back to the name).
        /// </summary>
        public const string Categories_SEOTileTemplate = "";

        /// <summary>
        /// Reused for the keywords of categories, products and manufacturers (empty: the page's
        /// own keywords, to which the listed products are appended).
        /// </summary>
        public const string Categories_KeywordsTemplate = "";

        /// <summary>
        /// The first word of the page's meta title (or name), for a keyword template such as
        /// "{0},buy {0}".
        /// </summary>
        public const string Categories_KeywordsRegexTemplate = @"^\W*(\w+)";

        public const string Products_SEODescriptionTemplate = "%Product.Name%: %Product.ShortDescription%";
    }
}
