using Nop.Web.Framework.Kendoui;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a blog categories list model to use in blog posts
    /// </summary>
    public class RichBlogCategoryGridModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets GridModel
        /// </summary>
        public DataSourceResult GridModel { get; set; }

        #endregion
    }
}
