/*
 * Holds the plugin's fixed identity strings, the names of its database tables and the admin widget
 * zones it serves, shared as constants by registration, routing and install code.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Infrastructure;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants
{
    public class Plugin
    {
        public const string Name = "Nop Rich Blog";
        public const string ResourceName = "ObneRia.Plugins.RichBlog.Admin.Menu.MenuName";
        public const string SystemName = "ObneRia.Nop.Plugins.RichBlog";
        public const string FolderName = "ObneRia.Nop.Plugins.RichBlog";
        public const string ControllerName = "ObneRia.Nop.Plugins.RichBlog.Controllers";
        public const string UrlInStore = "http://www.plugin-store.example/rich-blog-plugin-for-nopcommerce";
        public const string Default_Controller_Namespace = "ObneRia.Nop.Plugins.RichBlog.Controllers";

        public const string RichBlogPostTableName = "SS_RB_Post";
        public const string RichBlogRelatedBlogTableName = "SS_RB_RelatedBlog";
        public const string RichBlogCategoryTableName = "SS_RB_Category";
        public const string RichBlogBlogPostCategoryMappingTableName = "SS_RB_RichBlogPostCategoryMapping";

        /// <summary>
        /// RichBlogPlugin both reports this list as its admin zones and checks it to choose the
        /// admin panel view component, so a zone added here takes effect in both places.
        /// </summary>
        public static IList<string> SupportedAdminWidgetZones = new List<string>() { AdminWidgetZones.BlogPostDetailsBlock };
    }
}
