using Nop.Core.Configuration;

namespace ObneRia.Nop.Framework.Domain
{
    /// <summary>
    /// Settings every theme has: the logo picture and whether its URL is cached.
    /// </summary>
    public class BasenorveRiaThemeSettings : ISettings
    {
        public int LogoImageId { get; set; }

        public bool DoNotCacheLogoImageUrl { get; set; }
    }
}
