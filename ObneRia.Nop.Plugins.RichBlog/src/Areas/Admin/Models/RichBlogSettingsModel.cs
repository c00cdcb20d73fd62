/*
 * Holds the values shown and posted by the plugin's admin settings form. Each setting takes its
 * label from a locale resource key and has a matching _OverrideForStore flag, following
 * nopCommerce's store-scope pattern. In that pattern, ActiveStoreScopeConfiguration names the
 * store being edited and the flags mark which values are kept for that store. The string
 * widget-zone settings pair with the Available... select lists.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// A flat form model: MappingExtensions maps it to and from RichBlogSettings with AutoMapper,
    /// and same-named properties carry over.
    /// </summary>
    public class RichBlogSettingsModel
    {
        /// <summary>
        /// The label text comes from this resource key through NopResourceDisplayName, so renaming
        /// a key needs a matching locale resource.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.Enabled")]
        public bool Enabled { get; set; }
        /// <summary>
        /// Each flag's name is its setting's name plus _OverrideForStore, and every setting below
        /// repeats this pairing.
        /// </summary>
        public bool Enabled_OverrideForStore { get; set; }

        /// <summary>
        /// A plain int: an empty or missing form value binds as 0, and no range attribute limits it
        /// here.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.NumberOfBlogPostsToShow")]
        public int NumberOfBlogPostsToShow { get; set; }
        public bool NumberOfBlogPostsToShow_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowPrevNextNavigation")]
        public bool ShowPrevNextNavigation { get; set; }
        public bool ShowPrevNextNavigation_OverrideForStore { get; set; }

        /// <summary>
        /// The two preview lengths are separate ints, one per page, each with its own override
        /// flag.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.NumberOfCharactersInBlogPostPreviewOnHomePage")]
        public int NumberOfCharactersInBlogPostPreviewOnHomePage { get; set; }
        public bool NumberOfCharactersInBlogPostPreviewOnHomePage_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.NumberOfCharactersInBlogPostPreviewOnBlogListPage")]
        public int NumberOfCharactersInBlogPostPreviewOnBlogListPage { get; set; }
        public bool NumberOfCharactersInBlogPostPreviewOnBlogListPage_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowImageOnBlogPostPage")]
        public bool ShowImageOnBlogPostPage { get; set; }
        public bool ShowImageOnBlogPostPage_OverrideForStore { get; set; }

        /// <summary>
        /// The four share toggles are independent booleans; nothing in the model ties them
        /// together.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowFacebookShare")]
        public bool ShowFacebookShare { get; set; }
        public bool ShowFacebookShare_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowTwitterShare")]
        public bool ShowTwitterShare { get; set; }
        public bool ShowTwitterShare_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowPinterestShare")]
        public bool ShowPinterestShare { get; set; }
        public bool ShowPinterestShare_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ShowLinkedInShare")]
        public bool ShowLinkedInShare { get; set; }
        public bool ShowLinkedInShare_OverrideForStore { get; set; }

        /// <summary>
        /// Free text held as a single string; this model sets no format for it.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ExcludedTags")]
        public string ExcludedTags { get; set; }
        public bool ExcludedTags_OverrideForStore { get; set; }

        /// <summary>
        /// The widget zone settings are strings that hold a chosen zone, each with its own option
        /// list further down.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.HomePageWidgetZone")]
        public string HomePageWidgetZone { get; set; }
        public bool HomePageWidgetZone_OverrideForStore { get; set; }

        /// <summary>
        /// The image size settings are ints with no unit or bounds given here.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.HomePageImageSize")]
        public int HomePageImageSize { get; set; }
        public bool HomePageImageSize_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogCategoryNavigationWidgetZone")]
        public string BlogCategoryNavigationWidgetZone { get; set; }
        public bool BlogCategoryNavigationWidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogListImageWidgetZone")]
        public string BlogListImageWidgetZone { get; set; }
        public bool BlogListImageWidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogDetailsImageWidgetZone")]
        public string BlogDetailsImageWidgetZone { get; set; }
        public bool BlogDetailsImageWidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogDetailsPrevNextWidgetZone")]
        public string BlogDetailsPrevNextWidgetZone { get; set; }
        public bool BlogDetailsPrevNextWidgetZone_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogDetailsImageSize")]
        public int BlogDetailsImageSize { get; set; }
        public bool BlogDetailsImageSize_OverrideForStore { get; set; }

        /// <summary>
        /// Option lists for the widget zone dropdowns, one for each zone string setting. They are
        /// not settings, so they have no override flags, and they stay null unless filled before
        /// rendering.
        /// </summary>
        public IList<SelectListItem> AvailableHomePageWidgetZones { get; set; }
        public IList<SelectListItem> AvailableBlogCategoryNavigationWidgetZones { get; set; }
        public IList<SelectListItem> AvailableBlogListImageWidgetZones { get; set; }
        public IList<SelectListItem> AvailableBlogDetailsImageWidgetZones { get; set; }
        public IList<SelectListItem> AvailableBlogDetailsPrevNextWidgetZones { get; set; }
        public IList<SelectListItem> AvailableBlogSearchWidgetZones { get; set; }

        /// <summary>
        /// The store whose settings the form edits; in nopCommerce's scope convention, 0 means the
        /// shared values for all stores. It is not a setting, so it has no override flag.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }
        /// <summary>
        /// A view-only flag with no label and no override pair.
        /// </summary>
        public bool IsTrialVersion { get; set; }

        /// <summary>
        /// Placed after the non-setting members, but it keeps the same label and override pairing
        /// as the settings above.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.DisableLuceneSearch")]
        public bool DisableLuceneSearch { get; set; }
        public bool DisableLuceneSearch_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.BlogSearchWidgetZone")]
        public string BlogSearchWidgetZone { get; set; }
        public bool BlogSearchWidgetZone_OverrideForStore { get; set; }

        /// <summary>
        /// The search display counts and the chunk length below are ints that bind to 0 when left
        /// empty, with no bounds set here.
        /// </summary>
        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.NumberOfResultsInDropdown")]
        public int NumberOfResultsInDropdown { get; set; }
        public bool NumberOfResultsInDropdown_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.ResultsPageNumberOfItemsPerPage")]
        public int ResultsPageNumberOfItemsPerPage { get; set; }
        public bool ResultsPageNumberOfItemsPerPage_OverrideForStore { get; set; }

        [NopResourceDisplayName("ObneRia.RichBlog.Admin.Settings.HighlightedTextChunkLength")]
        public int HighlightedTextChunkLength { get; set; }
        public bool HighlightedTextChunkLength_OverrideForStore { get; set; }
    }
}
