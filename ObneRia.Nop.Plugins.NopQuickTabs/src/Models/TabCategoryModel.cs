/*
 * View model for one link between a tab and a category. It carries both ids, the category's
 * display text and a sort position. Its labels reuse the core product-category resource keys.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabCategoryModel : BaseNopEntityModel
    {
        private string category;
        private int tabId;
        private int categoryId;
        private int displayOrder;

        public TabCategoryModel()
        {
        }

        /// <summary>
        /// UIHint makes MVC render and edit Category with the TabCategory editor template instead
        /// of a plain text box.
        /// </summary>
        [UIHint("TabCategory")]
        [NopResourceDisplayName("Admin.Catalog.Products.Categories.Fields.Category")]
        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
            }
        }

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
        /// CategoryId and the Category text are separate values, and setting one does not update
        /// the other.
        /// </summary>
        public int CategoryId
        {
            get
            {
                return this.categoryId;
            }
            set
            {
                this.categoryId = value;
            }
        }

        /// <summary>
        /// A plain int with no range check, so negative and duplicate orders are accepted as given.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.Categories.Fields.DisplayOrder")]
        public int DisplayOrder
        {
            get
            {
                return this.displayOrder;
            }
            set
            {
                this.displayOrder = value;
            }
        }
    }
}
