using System.Collections.Generic;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.AjaxFilters.Models
{
    /// <summary>
    /// A page of filtered products with its paging, and the filter models (JSON) with their items'
    /// new states.
    /// </summary>
    public class ProductsModel
    {
        public ProductsModel()
        {
            this.Products = new List<ProductOverviewModel>();
            this.PagingFilteringContext = new CatalogPagingFilteringModel();
        }

        public NopAjaxFiltersSettingsModel NopAjaxFiltersSettingsModel { get; set; }
        public string ViewMode { get; set; }
        public IEnumerable<ProductOverviewModel> Products { get; set; }
        public CatalogPagingFilteringModel PagingFilteringContext { get; set; }
        public string SpecificationFilterModelnorveRiaJson { get; set; }
        public string AttributeFilterModelnorveRiaJson { get; set; }
        public string ManufacturerFilterModelnorveRiaJson { get; set; }
    }
}
