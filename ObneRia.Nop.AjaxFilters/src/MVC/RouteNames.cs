/*
 * Keeps route names as constants: one for the filtered-products route and three that name admin
 * views, each a dotted path under the plugin's namespace.
 */
namespace ObneRia.Nop.AjaxFilters.MVC
{
    public class RouteNames
    {
        public const string CatalognorveRia_GetFilteredProducts = "ObneRia.Nop.AjaxFilters.SpecificationFilter.GetFilteredProducts";

        public const string ViewAdminAjaxFiltersSettings = "ObneRia.Nop.AjaxFilters.Views.NopAjaxFiltersAdmin.FilterSettings";
        public const string ViewAdminAjaxFiltersCreateOrUpdate = "ObneRia.Nop.AjaxFilters.Views.NopAjaxFiltersAdmin._CreateOrUpdate";
        public const string ViewAdminAjaxFiltersCreate = "ObneRia.Nop.AjaxFilters.Views.NopAjaxFiltersAdmin.Create";
    }
}
