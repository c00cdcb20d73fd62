/*
 * View model for adding products to one tab. It holds search filters (a name, a category id and a
 * manufacturer id) and the option lists for the two dropdowns. It also carries a Telerik grid of
 * ProductModel rows plus TabId and the ids of the products chosen. The search labels reuse core
 * catalog resource keys rather than plugin keys, so their text follows the product list screen.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Nop.Admin.Models.Catalog;
using Telerik.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabAddProductModel : BaseNopModel
    {
        /// <summary>
        /// The grid of product rows; it starts null because the constructor does not create it.
        /// </summary>
        private GridModel<ProductModel> products;

        private string searchProductName;
        private int searchCategoryId;
        private int searchManufacturerId;
        /// <summary>
        /// Options for the category dropdown, kept beside the chosen id in searchCategoryId.
        /// </summary>
        private IList<SelectListItem> availableCategories;
        private IList<SelectListItem> availableManufacturers;

        private int tabId;
        private int[] selectedProductIds;

        public TabAddProductModel()
        {
	        // Both option lists start empty rather than null, so a view can loop over them before
	        // anything fills them. Products and SelectedProductIds get no such default.
	        this.AvailableCategories = new List<SelectListItem>();
	        this.AvailableManufacturers = new List<SelectListItem>();
        }

        public GridModel<ProductModel> Products
        {
            get
            {
                return this.products;
            }
            set
            {
                this.products = value;
            }
        }

        /// <summary>
        /// AllowHtml exempts this property from MVC request validation, so search text that
        /// contains markup is bound instead of causing the request to be rejected.
        /// </summary>
        [AllowHtml]
        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchProductName")]
		public string SearchProductName
        {
            get
            {
                return this.searchProductName;
            }
            set
            {
                this.searchProductName = value;
            }
        }

        /// <summary>
        /// An int, so it is 0 when no category value is posted.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchCategory")]
        public int SearchCategoryId
        {
            get
            {
                return this.searchCategoryId;
            }
            set
            {
                this.searchCategoryId = value;
            }
        }

        /// <summary>
        /// The same applies here: 0 is the default when no manufacturer is posted.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchManufacturer")]
        public int SearchManufacturerId
        {
            get
            {
                return this.searchManufacturerId;
            }
            set
            {
                this.searchManufacturerId = value;
            }
        }

        public IList<SelectListItem> AvailableCategories
        {
            get
            {
                return this.availableCategories;
            }
            set
            {
                this.availableCategories = value;
            }
        }

        public IList<SelectListItem> AvailableManufacturers
        {
            get
            {
                return this.availableManufacturers;
            }
            set
            {
                this.availableManufacturers = value;
            }
        }

        /// <summary>
        /// The tab that selected products are added to. It reads 0 unless it is bound.
        /// </summary>
        public int TabId
        {
            get
            {
                return this.tabId;
            }
            set
            {
                this.tabId = value;
            }
        }

        /// <summary>
        /// Null by default, not an empty array, so code that reads it must expect null when nothing
        /// was posted.
        /// </summary>
        public int[] SelectedProductIds
        {
            get
            {
                return this.selectedProductIds;
            }
            set
            {
                this.selectedProductIds = value;
            }
        }
    }
}
