namespace ObneRia.Nop.AjaxFilters.Common
{
    public static class FilterItemStateManager
    {
        /// <summary>
        /// An item without products is disabled (a checked one stays checked), one with products
        /// is enabled again.
        /// </summary>
        public static FilterItemState GetNewStateBaseOnOptionAvailability(FilterItemState currentState, bool optionHasProducts)
        {
            if (optionHasProducts)
            {
                return currentState == FilterItemState.Disabled ? FilterItemState.Unchecked
                    : currentState == FilterItemState.CheckedDisabled ? FilterItemState.Checked : currentState;
            }

            return currentState == FilterItemState.Unchecked ? FilterItemState.Disabled
                : currentState == FilterItemState.Checked ? FilterItemState.CheckedDisabled : currentState;
        }
    }
}
