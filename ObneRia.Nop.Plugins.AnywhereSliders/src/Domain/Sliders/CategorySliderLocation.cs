namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    public static class CategorySliderLocation
    {
        /// <summary>
        /// The route value that carries the category id of a category page.
        /// </summary>
        public const string CategoryIdRouteDataKeyName = "categoryId";
    }
}
