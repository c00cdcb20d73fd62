/*
 * Names the data sources a carousel can draw from as string keys, groups some of them into public
 * read-only lists, and turns a key into a localized label. The keys are internal constants, so
 * outside the assembly they can be reached only through the lists. The label lookup builds a
 * resource name from the key and asks the localization service for it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    public static class JCarouselDataSourceTypes
    {
        internal const string HomePageFeaturedProducts = "HomePageFeaturedProducts";
        internal const string BestSellersProducts = "BestSellersProducts";
        internal const string BestSellersProductsByQuantity = "BestSellersProductsByQuantity";
        internal const string RecentlyAddedProducts = "RecentlyAddedProducts";
        internal const string MarkedAsNewProducts = "MarkedAsNewProducts";
        internal const string RecentlyViewedProducts = "RecentlyViewedProducts";
        internal const string RelatedProducts = "RelatedProducts";
        internal const string AlsoPurchasedProducts = "AlsoPurchasedProducts";
        internal const string CategoryFeaturedProducts = "CategoryFeaturedProducts";
        internal const string ManufacturerFeaturedProducts = "ManufacturerFeaturedProducts";
        internal const string CrossSellProducts = "CrossSellProducts";
        /// <summary>
        /// None is not included in any of the lists below.
        /// </summary>
        internal const string None = "None";
        internal const string ProductsFromTheSameCategory = "ProductsFromTheSameCategory";
        internal const string ProductsFromTheSameManufacturer = "ProductsFromTheSameManufacturer";
        internal const string Manufacturers = "Manufacturers";
        internal const string Vendors = "Vendors";
        internal const string ProductsFromTheSameVendor = "ProductsFromTheSameVendor";
        internal const string SiblingCategories = "SiblingCategories";
        internal const string HomePageCategories = "HomePageCategories";
        internal const string SubCategories = "SubCategories";
        /// <summary>
        /// The {0} placeholder receives the data source key exactly as passed, so the key's casing
        /// becomes part of the resource name.
        /// </summary>
        private const string DataSourceResourceFormat = "ObneRia.JCarousel.Admin.DataSourceTypes.{0}";

        /// <summary>
        /// Wrapped with AsReadOnly, so calling Add or Remove on this shared static list throws
        /// NotSupportedException at run time instead of changing it.
        /// </summary>
        public static readonly IList<string> CarouselManufacturerDataSourceTypes = new List<string>
        {
            Manufacturers
        }.AsReadOnly();

        public static readonly IList<string> CarouselVendorDataSourceTypes = new List<string>
        {
            Vendors
        }.AsReadOnly();

        /// <summary>
        /// These are the category-based sources. The combined list below repeats all three and adds
        /// Manufacturers, so a new category source has to be added to both lists.
        /// </summary>
        public static readonly IList<string> CarouselCategoryDataSourceTypes = new List<string>
        {
            SiblingCategories,
            HomePageCategories,
            SubCategories
        }.AsReadOnly();

        public static readonly IList<string> CarouselCategoryAndManufacturerDataSourceTypes = new List<string>
        {
            SiblingCategories,
            HomePageCategories,
            SubCategories,
            Manufacturers
        }.AsReadOnly();

        /// <summary>
        /// For example "Vendors" becomes the resource key
        /// "ObneRia.JCarousel.Admin.DataSourceTypes.Vendors"; a missing resource yields whatever
        /// the localization service returns for unknown keys.
        /// </summary>
        public static async Task<string> GetLocalizedAsync(
            string jCarouselDataSourceType,
            ILocalizationService localizationService)
        {
            var resourceName = string.Format(DataSourceResourceFormat, jCarouselDataSourceType);

            return await localizationService.GetResourceAsync(resourceName);
        }
    }
}
