/*
 * Collects the view names that the plugin's controllers and view components render, so each name
 * is typed only once. Short names are resolved by MVC view lookup relative to whatever renders
 * them. Entries starting with ~/Plugins/ are full paths into the plugin folder and skip that
 * lookup.
 */
namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants
{
    public class Views
    {
        /// <summary>
        /// The underscore-prefixed names follow the Razor convention for partial views.
        /// </summary>
        public const string Settings = "Settings";
        public const string SettingsBlogDetails = "_Settings.BlogDetails";
        public const string SettingsBlogList = "_Settings.BlogList";
        public const string SettingsCategoryNavigation = "_Settings.CategoryNavigation";
        public const string SettingsGeneral = "_Settings.General";
        public const string SettingsHomePage = "_Settings.HomePage";
        public const string SettingsSearch = "_Settings.Search";
        public const string SettingsSocialNetworks = "_Settings.SocialNetworks";

        public const string RichBlogTab = "RichBlogTab";
        public const string RichBlogCategoryTab = "RichBlogCategoryTab";

        /// <summary>
        /// CategoryList here and BlogList further down both hold List, so which view they reach
        /// depends only on the controller or component that resolves the name.
        /// </summary>
        public const string CategoryList = "List";
        public const string CategoryCreate = "Create";
        public const string CategoryEdit = "Edit";

        public const string CategoryCreateOrUpdate = "_CreateOrUpdate";
        public const string CategoryGeneralSettingsTab = "_GeneralSettingsTab";
        public const string CategorySEOTab = "_SEOTab";
        public const string CategoryBlogPostsTab = "_BlogPostsTab";
        public const string CategoryLimitedToStoresTab = "_LimitedToStoresTab";

        /// <summary>
        /// These full paths must match the plugin's folder name and its file layout on disk,
        /// because a mismatch only shows up as a failed render at run time.
        /// </summary>
        public const string CreateOrUpdate = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/BlogAdmin/_CreateOrUpdate.cshtml";
        public const string CreateOrUpdateInfo = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/BlogAdmin/_CreateOrUpdate.Info.cshtml";

        public const string RichBlogRelatedBlogPostsTab = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogAdmin/RichBlogRelatedBlogPostsTab.cshtml";
        public const string RichBlogRelatedBlogAddPopup = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogAdmin/RelatedBlogAddPopup.cshtml";

        public const string CategoryPostsAddPopup = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogCategoryAdmin/BlogPostAddPopup.cshtml";
        public const string CategoryAddPopup = "~/Plugins/ObneRia.Nop.Plugins.RichBlog/Areas/Admin/Views/RichBlogCategoryAdmin/CategoryAddPopup.cshtml";

        /// <summary>
        /// From here down the names are short again and resolve through normal view lookup.
        /// </summary>
        public const string RichBlog = "RichBlog";
        public const string RichBlogCategoryNavigation = "RichBlogCategoryNavigation";
        public const string RichBlogHomePage = "RichBlogHomePage";
        public const string RichBlogPostFooter = "RichBlogPostFooter";
        public const string RichBlogPostImage = "RichBlogPostImage";
        public const string RichBlogPostMeta = "RichBlogPostMeta";
        public const string RichBlogPostPrevNext = "RichBlogPostPrevNext";
        public const string RichBlogSearchForm = "RichBlogSearchForm";
        public const string Search = "Search";
        public const string BlogList = "List";
    }
}
