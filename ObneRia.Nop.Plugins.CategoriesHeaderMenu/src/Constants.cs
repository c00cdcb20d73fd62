/*
 * Fixed names shared by the plugin: its system and folder name, the controller and admin view
 * paths built from the system name, a view name, and the header menu cache key.
 */
namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu
{
	public static class Constants
	{
		public const string PluginSystemName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu";
		public const string PluginFolderName = "ObneRia.Nop.Plugins.CategoriesHeaderMenu";
		public const string PluginControllerName = PluginSystemName + ".Controllers";
		public const string PluginName = "Nop Categories Header Menu";

		/// <summary>
		/// These strings are joined at compile time, so changing PluginSystemName also changes this
		/// view path and the controller namespace.
		/// </summary>
		public const string ViewAdminSettings = PluginSystemName + ".Views.CategoriesHeaderMenuAdmin.Settings";
		public const string ViewCatehoriesHeaderMenu = "CategoriesHeaderMenu";

		public const string CategoriesHeaderMenuCacheKey = "nop.pres.category.header.menu";
	}
}
