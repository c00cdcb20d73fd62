/*
 * Bundles the four catalog view models a carousel entry can show: product overview, manufacturer,
 * vendor and subcategory.
 */
using Nop.Web.Models.Catalog;
using CategoryModel = Nop.Web.Models.Catalog.CategoryModel;

namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    public class JCarouselItemModel
    {
        /// <summary>
        /// All four models start non-null, so a view can read any of them even when only one is
        /// filled.
        /// </summary>
        public JCarouselItemModel()
        {
            this.ProductOverviewModel = new ProductOverviewModel();
            this.ManufacturerModel = new ManufacturerModel();
            this.VendorModel = new VendorModel();
            this.CategoryModel = new CategoryModel.SubCategoryModel();
        }

        public ProductOverviewModel ProductOverviewModel { get; set; }

        public ManufacturerModel ManufacturerModel { get; set; }

        public VendorModel VendorModel { get; set; }

        public CategoryModel.SubCategoryModel CategoryModel { get; set; }
    }
}
