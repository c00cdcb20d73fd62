/*
 * View model for one link between a tab and a manufacturer. It carries both ids, the
 * manufacturer's display text and a sort position, and its labels reuse core product-manufacturer
 * resource keys.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabManufacturerModel : BaseNopEntityModel
    {
        private string manufacturer;
        private int tabId;
        private int manufacturerId;
        private int displayOrder;

        public TabManufacturerModel()
        {
        }

        /// <summary>
        /// UIHint selects the TabManufacturer editor template for this property when MVC renders
        /// it.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.Manufacturers.Fields.Manufacturer")]
        [UIHint("TabManufacturer")]
        public string Manufacturer
        {
            get
            {
                return this.manufacturer;
            }
            set
            {
                this.manufacturer = value;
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
        /// ManufacturerId and the Manufacturer text are stored separately, and changing one leaves
        /// the other as it was.
        /// </summary>
        public int ManufacturerId
        {
            get
            {
                return this.manufacturerId;
            }
            set
            {
                this.manufacturerId = value;
            }
        }

        /// <summary>
        /// A plain int with no validation, so any order value, including a duplicate, is kept as
        /// given.
        /// </summary>
        [NopResourceDisplayName("Admin.Catalog.Products.Manufacturers.Fields.DisplayOrder")]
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
