namespace ObneRia.Nop.AjaxFilters
{
    public static class Constants
    {
        /// <summary>
        /// The name under which the suite's static cache is resolved.
        /// </summary>
        public const string NopStaticCacheManager = ObneRia.Nop.Framework.DependancyRegistrar.BaseDependancyRegistrarnorveRia.StaticCacheManagerName;
    }

    /// <summary>
    /// Keys (by category id) under which the static cache tells that a category's product list,
    /// filtered or not by paging and ordering, has products.
    /// </summary>
    public static class CustomizeCategoryModelCacheEventConsumer
    {
        public const string CATEGORY_FILTERED_BY_PAGING_AND_ORDERING_KEY = "ObneRia.category.filtered.by.paging.and.ordering-{0}";
        public const string CATEGORY_UNFILTERED_BY_PAGING_AND_ORDERING_KEY = "ObneRia.category.unfiltered.by.paging.and.ordering-{0}";
    }

    /// <summary>
    /// Key (by category template id) of a category template's view path.
    /// </summary>
    public static class CategoryPrimaryViewModelCacheEventConsumer
    {
        public const string CATEGORY_KEY = "ObneRia.category.template.viewpath-{0}";
    }
}
