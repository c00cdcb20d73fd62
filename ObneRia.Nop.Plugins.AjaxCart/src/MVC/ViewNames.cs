/*
 * View name constants; only the admin settings view carries the plugin prefix, while the three
 * button views are bare names.
 */
namespace ObneRia.Nop.Plugins.AjaxCart.MVC
{
    public class ViewNames
    {
        public const string NopAjaxCartAdmin_Settings = "ObneRia.Nop.Plugins.AjaxCart.Views.Settings";
        public const string NopAjaxCart_AddProductToCartAjaxButton = "AddProductToCartAjaxButton";
        public const string NopAjaxCart_AddProductVariantToCartAjaxButton = "AddProductVariantToCartAjaxButton";
        public const string NopAjaxCart_MiniProductDetailsViewAddProductVariantToCartAjaxButton = "MiniProductDetailsViewAddProductVariantToCartAjaxButton";
    }
}
