/*
 * Selects whether the filter UI uses checkboxes or dropdowns.
 */
namespace ObneRia.Nop.AjaxFilters.Domain
{
    public enum FiltersUIMode
    {
        UseCheckboxes = 0,
        UseDropdowns = 1,
    }
}
