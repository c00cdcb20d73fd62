/*
 * Gathers the plugin's fixed names, setting keys, paths, table name and CSS class strings as
 * constants shared across the plugin, along with the entity type used for its mappings. Several
 * values hold a {0} placeholder that callers fill by string formatting.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants
{
    using ObneRia.Nop.Framework.Domain.Enums;

    public class Plugin
    {
        public const string Name = "Nop JCarousel";

        public const string ResourceName = "ObneRia.Plugins.JCarousel.Admin.Menu.MenuName";

        public const string FolderName = "ObneRia.Nop.Plugins.JCarousel";

        /// <summary>
        /// SystemName reuses FolderName, so the system name and the folder name always match, and
        /// changing one changes both.
        /// </summary>
        public const string SystemName = FolderName;

        public const string JCarouselContextName = "norveria_jcarousel_object_context";

        /// <summary>
        /// {0} is filled with a theme name, giving that theme's skins folder.
        /// </summary>
        public const string JCarouselSkinLocation = "~/Plugins/ObneRia.Nop.Plugins.JCarousel/Themes/{0}/Skins";

        public const string ControllersNamespace = "ObneRia.Nop.Plugins.JCarousel.Controllers";

        public const string JCarouselTableName = "SS_JC_JCarousel";

        public const string UrlInStore = "http://www.carousel-vendor.example/jcarousel-plugin-for-nopcommerce";

        public const string DefaultResponsiveBreakpointsKey = "JCarouselGeneralSettings.DefaultResponsiveBreakpointsForSlickSlider";

        /// <summary>
        /// This key and the three below need their {0} filled by formatting, while the default key
        /// above has no placeholder.
        /// </summary>
        public const string ThemeResponsiveBreakpointsKey = "JCarouselGeneralSettings.ResponsiveBreakpointsForSlickSlider-{0}";

        public const string CategorySliderResponsiveBreakpointsKey = "JCarouselGeneralSettings.ResponsiveBreakpointsCategorySlider-{0}";

        public const string ManufacturerSliderResponsiveBreakpointsKey = "JCarouselGeneralSettings.ResponsiveBreakpointsManufacturerSlider-{0}";

        public const string VendorSliderResponsiveBreakpointsKey = "JCarouselGeneralSettings.ResponsiveBreakpointsVendorSlider-{0}";

        /// <summary>
        /// These four strings are CSS class names, one per data source type.
        /// </summary>
        public const string CategoryDataSourceTypeClass = "category-grid";

        public const string ManufacturerDataSourceTypeClass = "manufacturer-grid";

        public const string VendorDataSourceTypeClass = "vendor-grid";

        public const string ProductDataSourceTypeClass = "product-grid";

        /// <summary>
        /// JCarouselPlugin passes this entity type to the mapping installer on both install and
        /// uninstall.
        /// </summary>
        public static EntityType EntityType = EntityType.Nop_Plugins_JCarousel;
    }
}
