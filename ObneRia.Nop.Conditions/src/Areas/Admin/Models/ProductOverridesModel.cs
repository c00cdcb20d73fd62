/*
 * Search form and result of the popup: the four select lists offer the filters, the Search fields
 * hold the chosen values, and SelectedProductIds carries the products picked.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// The "add products to overrides" popup: its search filters and the products chosen.
    /// </summary>
    public class ProductOverridesModel
    {
        /// <summary>
        /// The select lists start empty, so a view can enumerate them before anything is added.
        /// </summary>
        public ProductOverridesModel()
        {
            AvailableCategories = new List<SelectListItem>();
            AvailableManufacturers = new List<SelectListItem>();
            AvailableStores = new List<SelectListItem>();
            AvailableVendors = new List<SelectListItem>();
        }

        public int ConditionId { get; set; }
        public bool IsLoggedInAsVendor { get; set; }

        public IList<SelectListItem> AvailableCategories { get; set; }
        public IList<SelectListItem> AvailableManufacturers { get; set; }
        public IList<SelectListItem> AvailableStores { get; set; }
        public IList<SelectListItem> AvailableVendors { get; set; }

        public int SearchCategoryId { get; set; }
        public int SearchManufacturerId { get; set; }
        public int SearchStoreId { get; set; }
        public int SearchVendorId { get; set; }
        public string SearchProductName { get; set; }

        /// <summary>
        /// Has no default, unlike the select lists, so it is null until the model is bound or set.
        /// </summary>
        public IEnumerable<int> SelectedProductIds { get; set; }
    }
}
