using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    /// <summary>
    /// Plugin-wide settings that apply to every carousel.
    /// </summary>
    public class JCarouselGeneralSettings : ISettings
    {
        /// <summary>
        /// Indicates if the JCarousel widget is enabled for the frontend
        /// </summary>
        public bool Enable { get; set; }
    }
}
