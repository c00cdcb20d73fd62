// Stand-in for the older host platform: the admin area's product models (a grid's row, the product
// list with its search) and their mapping.
using System.Collections.Generic;
using System.Web.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using Telerik.Web.Mvc;

namespace Nop.Admin.Models.Catalog
{
    public class ProductModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public bool Published { get; set; }
    }

    public class ProductListModel : BaseNopModel
    {
        public ProductListModel()
        {
            AvailableCategories = new List<SelectListItem>();
            AvailableManufacturers = new List<SelectListItem>();
        }

        public GridModel<ProductModel> Products { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchProductName")]
        [AllowHtml]
        public string SearchProductName { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchCategory")]
        public int SearchCategoryId { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.List.SearchManufacturer")]
        public int SearchManufacturerId { get; set; }

        public IList<SelectListItem> AvailableCategories { get; set; }
        public IList<SelectListItem> AvailableManufacturers { get; set; }
    }
}

namespace Nop.Admin
{
    using Nop.Admin.Models.Catalog;

    public static class MappingExtensions
    {
        public static ProductModel ToModel(this Product entity)
        {
            // Only these four fields are copied, while nopCommerce's admin mapping fills many more
            // product fields.
            return new ProductModel { Id = entity.Id, Name = entity.Name, ShortDescription = entity.ShortDescription, Published = entity.Published };
        }
    }
}
