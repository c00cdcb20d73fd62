namespace ObneRia.Nop.AjaxFilters.Cache
{
    public static class NopAjaxFiltersModelCacheEventConsumer
    {
        /// <summary>
        /// The manufacturer filter model of a category ({0}) in a language ({1}).
        /// </summary>
        public const string NOP_AJAX_FILTERS_MANUFACTURER_FILTERS_MODEL_KEY = "ObneRia.nop.ajax.filters.manufacturer.filters.model-{0}-{1}";
    }
}
