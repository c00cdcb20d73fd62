/*
 * View model for attaching tabs to one product. It carries a Telerik grid of TabModel rows to
 * choose from, the ids of the tabs picked, and the id of the product they go to.
 */
using System.Web.Mvc;
using Nop.Admin.Models.Catalog;
using Telerik.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class AddProductTabModel : BaseNopModel
    {
        /// <summary>
        /// Holds the rows shown in the grid; no default is set.
        /// </summary>
        private GridModel<TabModel> tabs;
        /// <summary>
        /// Starts null rather than as an empty array, because the constructor leaves it unset.
        /// </summary>
        private int[] selectedTabIds;
        /// <summary>
        /// An int, so it reads 0 when no value was bound.
        /// </summary>
        private int productId;

        public AddProductTabModel()
        {
        }

        public GridModel<TabModel> Tabs
        {
            get
            {
                return this.tabs;
            }
            set
            {
                this.tabs = value;
            }
        }

        public int[] SelectedTabIds
        {
            get
            {
                return this.selectedTabIds;
            }
            set
            {
                this.selectedTabIds = value;
            }
        }

        public int ProductId
        {
            get
            {
                return this.productId;
            }
            set
            {
                this.productId = value;
            }
        }
    }
}
