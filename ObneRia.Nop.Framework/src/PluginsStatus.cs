/*
 * Seven boolean flags, one per plugin, each recording whether that plugin is installed. Each flag
 * is stored in a private field behind a plain get/set property. The class computes nothing itself,
 * so every flag stays false until a caller sets it.
 */
namespace ObneRia.Nop.Framework
{
    /// <summary>
    /// Marker class to determine whether we have certain plugins installed and hence to which themes we are integrated.
    /// </summary>
    public class PluginsStatus
    {
        /// <summary>
        /// The field order and naming follow the seven integration switches in the settings and
        /// model classes, which makes the flags easy to pair up.
        /// </summary>
        private bool _isNopAnywhereSlidersPluginInstalled;

        private bool _isNopCategoriesHeaderMenuPluginInstalled;

        private bool _isNopAjaxFiltersPluginInstalled;

        private bool _isNopQuickTabsPluginInstalled;

        /// <summary>
        /// The last three fields omit the word Plugin in their names, unlike the first four.
        /// </summary>
        private bool _isNopAjaxCartInstalled;

        private bool _isNopInstantSearchInstalled;

        private bool _isNopCloudZoomInstalled;

        public bool IsNopAnywhereSlidersPluginInstalled
        {
            get { return this._isNopAnywhereSlidersPluginInstalled; }
            set { this._isNopAnywhereSlidersPluginInstalled = value; }
        }

        public bool IsNopCategoriesHeaderMenuPluginInstalled
        {
            get { return this._isNopCategoriesHeaderMenuPluginInstalled; }
            set { this._isNopCategoriesHeaderMenuPluginInstalled = value; }
        }

        public bool IsNopAjaxFiltersPluginInstalled
        {
            get { return this._isNopAjaxFiltersPluginInstalled; }
            set { this._isNopAjaxFiltersPluginInstalled = value; }
        }

        public bool IsNopQuickTabsPluginInstalled
        {
            get { return this._isNopQuickTabsPluginInstalled; }
            set { this._isNopQuickTabsPluginInstalled = value; }
        }

        public bool IsNopAjaxCartInstalled
        {
            get { return this._isNopAjaxCartInstalled; }
            set { this._isNopAjaxCartInstalled = value; }
        }

        public bool IsNopInstantSearchInstalled
        {
            get { return this._isNopInstantSearchInstalled; }
            set { this._isNopInstantSearchInstalled = value; }
        }

        public bool IsNopCloudZoomInstalled
        {
            get { return this._isNopCloudZoomInstalled; }
            set { this._isNopCloudZoomInstalled = value; }
        }
    }
}
