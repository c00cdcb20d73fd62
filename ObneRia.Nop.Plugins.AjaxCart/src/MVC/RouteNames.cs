/*
 * Route name constants, each formed from the plugin system name followed by two dot-separated
 * segments, which keeps them distinct from route names that lack that prefix.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.MVC
{
    public class RouteNames
    {
        public const string ShoppingCart_MiniShoppingCart = "ObneRia.Nop.Plugins.AjaxCart.ShoppingCart.MiniShoppingCart";
        public const string ShoppingCart_AddProductToCart = "ObneRia.Nop.Plugins.AjaxCart.ShoppingCart.AddProductToCart";

        public const string Catalog_CheckIfProductHasAttributesForDefaultProductVariant = "ObneRia.Nop.Plugins.AjaxCart.Catalog.CheckIfProductHasAttributesForDefaultProductVariant";
        public const string Catalog_GetMiniProductDetailsView = "ObneRia.Nop.Plugins.AjaxCart.Catalog.GetMiniProductDetailsView";

        /// <summary>
        /// Not the same string as ViewNames.NopAjaxCartAdmin_Settings, which has Views where this
        /// has NopAjaxCartAdmin.
        /// </summary>
        public const string NopAjaxCartAdmin_Settings = "ObneRia.Nop.Plugins.AjaxCart.NopAjaxCartAdmin.Settings";
    }
}
