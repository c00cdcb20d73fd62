/*
 * Entity view model for one product-to-tab link. It holds both ids, a sort position, and copies of
 * the tab system name and product name so that a row can show names beside the ids.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class ProductTabModel : BaseNopEntityModel
    {
        private int productId;
        private int tabId;
        /// <summary>
        /// Holds the value exposed as DisplayOrder1.
        /// </summary>
        private int displayOrder1;
        private string tabSystemName;
        private string productName;

        public ProductTabModel()
        {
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
        /// MVC uses the property name DisplayOrder1 as the posted field name, so renaming the
        /// property changes what forms and grids must send. The label comes from the resource key.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopQuickTabs.Admin.ProductTabs.Fields.DisplayOrder")]
        public int DisplayOrder1
        {
            get
            {
                return this.displayOrder1;
            }
            set
            {
                this.displayOrder1 = value;
            }
        }

        /// <summary>
        /// The tab name is stored apart from TabId, and nothing in this class keeps the two in
        /// step.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopQuickTabs.Admin.ProductTabs.Fields.TabSystemName")]
        public string TabSystemName
        {
            get
            {
                return this.tabSystemName;
            }
            set
            {
                this.tabSystemName = value;
            }
        }

        /// <summary>
        /// The product name is likewise independent of ProductId, so whoever fills the model must
        /// set both.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopQuickTabs.Admin.ProductTabs.Fields.ProductName")]
        public string ProductName
        {
            get
            {
                return this.productName;
            }
            set
            {
                this.productName = value;
            }
        }
    }
}
