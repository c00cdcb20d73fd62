/*
 * Stores the rich blog plugin settings. In the controllers, Enabled gates the category page,
 * NumberOfResultsInDropdown caps dropdown hits, ResultsPageNumberOfItemsPerPage is the default
 * results page size and HighlightedTextChunkLength sizes highlighted chunks.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.RichBlog.Domain
{
    public class RichBlogSettings : ISettings
    {
        /// <summary>
        /// Enabled alone does not open the category page; the plugin's widget must also be active.
        /// </summary>
        public bool Enabled { get; set; }

        public int NumberOfCharactersInBlogPostPreviewOnHomePage { get; set; }

        public int NumberOfCharactersInBlogPostPreviewOnBlogListPage { get; set; }

        public int NumberOfBlogPostsToShow { get; set; }

        public bool ShowPrevNextNavigation { get; set; }

        public string HomePageWidgetZone { get; set; }

        public int HomePageImageSize { get; set; }

        public string BlogCategoryNavigationWidgetZone { get; set; }

        public string BlogListImageWidgetZone { get; set; }

        public string BlogDetailsImageWidgetZone { get; set; }

        public string BlogDetailsPrevNextWidgetZone { get; set; }

        public int BlogDetailsImageSize { get; set; }

        public bool ShowFacebookShare { get; set; }

        public bool ShowTwitterShare { get; set; }

        public bool ShowPinterestShare { get; set; }

        public bool ShowLinkedInShare { get; set; }

        public bool ShowImageOnBlogPostPage { get; set; }

        public string ExcludedTags { get; set; }

        public bool DisableLuceneSearch { get; set; }

        public string BlogSearchWidgetZone { get; set; }

        /// <summary>
        /// Passed to the Lucene search as its result cap, so it limits hits before language and
        /// store filtering.
        /// </summary>
        public int NumberOfResultsInDropdown { get; set; }

        public int ResultsPageNumberOfItemsPerPage { get; set; }

        public int HighlightedTextChunkLength { get; set; }
    }
}
