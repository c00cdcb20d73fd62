/*
 * Holds short view-name strings for four filter views, the filters view and the products view; the
 * constant names carry a suffix that the string values do not.
 */
namespace ObneRia.Nop.AjaxFilters.MVC
{
    public class ViewNames
    {
        public const string SpecificationFilternorveRia_GetSpecificationFilter = "SpecificationFilter";
        public const string PriceRangeFilterSlidernorveRia_GetPriceRangeFilter = "PriceRangeFilterSlider";
        public const string AttributeFilternorveRia_GetProductAttributeFilter = "AttributeFilter";
        public const string ManufacturerFilternorveRia_GetManufacturerFilter = "ManufacturerFilter";

        public const string NopAjaxFilters_GetFilters = "NopFilters";
        public const string CatalognorveRia_GetFilteredProducts = "Products";
    }
}
