/*
 * Holds the names of the plugin's views and partials as constants. The short names are resolved by
 * MVC's usual view lookup, while the dotted ones name admin partials by their full path.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants
{
    /// <summary>
    /// The admin controller also passes Edit and List to RedirectToAction as action names, so these
    /// values must match the action method names.
    /// </summary>
    public static class Views
    {
        public const string JCarousel = "JCarousel";
        public const string CategoryBox = "CategoryBox";
        public const string ManufacturerBox = "ManufacturerBox";
        public const string VendorBox = "VendorBox";
        public const string Settings = "Settings";
        public const string List = "List";
        public const string Create = "Create";
        /// <summary>
        /// nameof(Edit) evaluates to "Edit".
        /// </summary>
        public const string Edit = nameof(Edit);
        public const string CreateOrUpdate = "_CreateOrUpdate";
        /// <summary>
        /// This evaluates to "_CreateOrUpdate.Settings".
        /// </summary>
        public const string CreateOrUpdateSettings = CreateOrUpdate + "." + nameof(Settings);
        public const string AdditionalProducts = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin._AdditionalProducts";
        public const string AdditionalProductsPopup = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin.AdditionalProductsPopup";
        public const string AdditionalCategories = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin._AdditionalCategories";
        public const string AdditionalManufacturers = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin._AdditionalManufacturers";
    }
}
