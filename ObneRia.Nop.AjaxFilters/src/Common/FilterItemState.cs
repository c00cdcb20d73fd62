/*
 * Defines the states a filter item can be in, mixing checked and disabled.
 */
namespace ObneRia.Nop.AjaxFilters.Common
{
    public enum FilterItemState
    {
        Unchecked = 0,
        Checked = 1,
        CheckedDisabled = 2,
        Disabled = 3
    }
}
