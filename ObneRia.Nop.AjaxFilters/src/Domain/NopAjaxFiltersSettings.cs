using Nop.Core.Configuration;

namespace ObneRia.Nop.AjaxFilters.Domain
{
    /// <summary>
    /// The plugin's settings: the zone of its widget, which filters it shows, whether a category's
    /// search takes the products of its subcategories, and the page elements the filters refresh.
    /// </summary>
    public class NopAjaxFiltersSettings : ISettings
    {
        public FiltersUIMode FiltersUIMode { get; set; }
        public string WidgetZone { get; set; }
        public bool EnablePriceRangeFilter { get; set; }
        public bool EnableSpecificationsFilter { get; set; }
        public bool EnableAttributesFilter { get; set; }
        public bool EnableManufacturersFilter { get; set; }
        public bool IncludeProductsFromSubcategories { get; set; }
        public string ProductsListPanelSelector { get; set; }
        public string ProductsGridPanelSelector { get; set; }
        public string PagerPanelSelector { get; set; }
        public string SortOptionsDropDownSelector { get; set; }
        public string ViewOptionsDropDownSelector { get; set; }
        public string ProductPageSizeDropDownSelector { get; set; }
    }
}
