/*
 * Holds the compile-time string constants the plugin uses for its system name, folder, controller
 * namespace, display name and views.
 */
namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu
{
    /// <summary>
    /// Static class containing important constant names
    /// </summary>
    public static class Names
    {
        /// <summary>
        /// Same value as PluginFolderName; as a const it is copied into each assembly that uses it
        /// at build time.
        /// </summary>
        public const string PluginSystemName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu";

        public const string PluginFolderName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu";

        public const string PluginControllerName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu.Controllers";

        public const string PluginName = "Nop Categories Header Menu";

        public const string ViewAdminSettings = "ObneRia.Nop.Plugins.CategoriesHeaderMenu.Views.CategoriesHeaderMenuAdmin.Setting";

        /// <summary>
        /// A bare view name, unlike the fully dotted ViewAdminSettings path.
        /// </summary>
        public const string ViewCatehoriesHeaderMenu = "CategoriesHeaderMenu";
    }
}
