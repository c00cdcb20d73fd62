namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants
{
    using global::Nop.Core.Caching;

    /// <summary>
    /// Represent the keys for the objects that are cached throughout the carousel plugin.
    /// </summary>
    public static class CacheKeys
    {
        public const string JCAROUSEL_KEY = "nop.pres.jcarousel.";
        public const string JCAROUSEL_WIDGETS_KEY = JCAROUSEL_KEY + "widgets.";

        /// <summary>
        /// Two placeholders filled by the caller, e.g. 1 and "x" give
        /// "nop.pres.jcarousel.widgets.-1-x". The JCAROUSEL_KEY prefix lets every plugin entry be
        /// cleared together.
        /// </summary>
        public static CacheKey CarouselWidgetByWidgetZoneKey => new (
            JCAROUSEL_WIDGETS_KEY + "-{0}-{1}",
            JCAROUSEL_KEY);

        /// <summary>
        /// Eleven placeholders. Calls that pass the same eleven values share one cached model.
        /// </summary>
        public static CacheKey CarouselModelCacheKey => new (
            JCAROUSEL_WIDGETS_KEY + "-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}",
            JCAROUSEL_KEY);
    }
}
