using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.SmartSEO.Domain
{
    /// <summary>
    /// Smart SEO settings
    /// </summary>
    public class SmartSEOSettings : ISettings
    {
        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether [enable smart SEO].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable smart SEO]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableSmartSEO { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [dont override default meta data].
        /// </summary>
        /// <value>
        /// <c>true</c> if [dont override default meta data]; otherwise, <c>false</c>.
        /// </value>
        public bool DontOverrideDefaultMetaData { get; set; }

        #endregion
    }
}
