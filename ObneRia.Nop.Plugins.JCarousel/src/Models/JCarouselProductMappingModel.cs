/*
 * Search form model for choosing products to map to a carousel. It holds the filter values and the
 * option lists for the category, manufacturer, store and vendor dropdowns.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    using System.Collections.Generic;

    using Microsoft.AspNetCore.Mvc.Rendering;

    using global::Nop.Web.Framework.Mvc.ModelBinding;

    public class JCarouselProductMappingModel
    {
        /// <summary>
        /// The lists start empty so the form can render before any options are filled in.
        /// </summary>
        public JCarouselProductMappingModel()
        {
            this.AvailableCategories = new List<SelectListItem>();
            this.AvailableManufacturers = new List<SelectListItem>();
            this.AvailableStores = new List<SelectListItem>();
            this.AvailableVendors = new List<SelectListItem>();
        }

        public int JCarouselId { get; set; }
        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchProductName")]
        public string SearchProductName { get; set; }

        /// <summary>
        /// The filter ids are plain ints and default to 0 when not set. Their labels come from the
        /// same resource keys as the admin product list search.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchCategory")]
        public int SearchCategoryId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchManufacturer")]
        public int SearchManufacturerId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchStore")]
        public int SearchStoreId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchVendor")]
        public int SearchVendorId { get; set; }

        public bool IsLoggedInAsVendor { get; set; }

        /// <summary>
        /// Each list supplies the options for the matching Search...Id dropdown.
        /// </summary>
        public IList<SelectListItem> AvailableCategories { get; set; }

        public IList<SelectListItem> AvailableManufacturers { get; set; }

        public IList<SelectListItem> AvailableStores { get; set; }

        public IList<SelectListItem> AvailableVendors { get; set; }
    }
}
